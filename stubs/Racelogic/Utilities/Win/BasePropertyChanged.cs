// Stand-in for the outside library's Racelogic.Utilities.Win.BasePropertyChanged (not served by any registry).
// A base class implementing INotifyPropertyChanged, with a variant that raises the event on the creating thread.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Racelogic.Utilities.Win
{
    public class BasePropertyChanged : INotifyPropertyChanged
    {
        // The context of the thread that created the object (the UI thread for view models); null elsewhere.
        private readonly SynchronizationContext creationContext = SynchronizationContext.Current;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises PropertyChanged for the named property (the caller's name when none is given).</summary>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged on the thread that created the object: directly when already there (or when
        /// it had no synchronisation context), otherwise posted to that thread.
        /// </summary>
        protected void RaisePropertyChangedOnUI([CallerMemberName] string propertyName = null)
        {
            SynchronizationContext context = creationContext;
            if (context == null || context == SynchronizationContext.Current)
            {
                RaisePropertyChanged(propertyName);
            }
            else
            {
                context.Post(_ => RaisePropertyChanged(propertyName), null);
            }
        }
    }
}
