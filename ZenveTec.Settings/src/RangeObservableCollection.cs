/*
 * An observable collection whose ReplaceAll swaps its whole contents and raises a single Reset
 * notification instead of one event per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace ZenveTec.Settings
{
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        public RangeObservableCollection() : base ()
        {
        }

        public RangeObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public void ReplaceAll(IEnumerable<T> items)
        {
            // Editing the protected Items list directly raises no per-item events. The Count,
            // indexer and Reset notifications below are then raised once, after all items are in
            // place.
            Items.Clear();
            foreach (var i in items) Items.Add(i);
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
