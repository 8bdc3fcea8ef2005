/*
 * Keeps the multiplexor signals list in step with the SelectedSignal of the CanSettings data
 * context. Picking an item in the list makes it the selected signal, and a selected signal that is
 * not among the multiplexor signals in use clears the list's selection.
 */
using System.Windows;
using System.Windows.Controls;
using VBoxVideo.Shared.Messages;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MultiplexorSignalsControl.xaml
    /// </summary>
    public partial class MultiplexorSignalsControl : UserControl
    {
        public MultiplexorSignalsControl()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.MultiplexorSignalsControl_DataContextChanged;
        }

        private void MultiplexorSignalsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler unhooks itself, so only the first data context gets the listener and
            // later data context changes are not watched.
            this.DataContextChanged -= this.MultiplexorSignalsControl_DataContextChanged;
            var cs = (CanSettings)this.DataContext;
            cs.PropertyChanged += (s, e1) =>
            {
                if (string.Equals(e1.PropertyName, "SelectedSignal") && !cs.MultiplexorSignalsInUse.Contains((ZenveTec.Settings.CanSignal)cs.SelectedSignal))
                {
                    multiplexorSignalsList.SelectedItem = null;
                }
            };
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a single added item is taken, so clearing the selection leaves SelectedSignal
            // as it was.
            if (e.AddedItems.Count == 1)
            {
                ((CanSettings)this.DataContext).SelectedSignal = (CanSignal)e.AddedItems[0];
            }
        }
    }
}
