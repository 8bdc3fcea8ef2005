using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Messenger = CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger;
using VBoxVideo.Shared.Messages;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for CanView.xaml
    /// </summary>
    public partial class CanView : UserControl
    {
        /// <summary>
        /// The list box's DataContext is read right after InitializeComponent, so it must be a
        /// CanSettings set in XAML; any other type throws here.
        /// </summary>
        public CanView()
        {
            InitializeComponent();
            // Only HD1 logs a second bus (the file routines write bus 2 for HD1 alone), so only HD1
            // is offered the choice of bus.
            var product = RequestProductMessage.Create();
            Messenger.Default.Send(product);
            busChoice.Visibility = product.HasReceivedResponse && product.Response == ProductType.HD1 ? Visibility.Visible : Visibility.Collapsed;
            var cs = (CanSettings)canSignalsListBox.DataContext;
            cs.PropertyChanged += (s, e1) =>
            {
                // Clears the list's highlight when the selected signal is not one of the
                // selectable signals, so the list never shows a stale selection.
                if (string.Equals(e1.PropertyName, "SelectedSignal") && !cs.SelectableSignals.Contains(cs.SelectedSignal))
                {
                    canSignalsListBox.SelectedItem = null;
                }
            };
        }

        /// <summary>
        /// SceneCanvas takes the bus chosen as its SelectedCanSettings, which this view shows.
        /// </summary>
        private void busChoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (busChoice.SelectedItem is CanSettings bus)
            {
                Messenger.Default.Send(CanBusChangedMessage.Create(bus));
            }
        }

        /// <summary>
        /// The properties panel needs to know whether to display this object based upon the mouse down event 
        /// occuring on this user control
        /// </summary>
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var message = MouseDownOnContainedElementMessage.Create(this);
            Messenger.Default.Send(message);
        }

        private void canSignalsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a single newly added item updates the settings; clearing the selection adds
            // nothing, so it leaves SelectedSignal as it is.
            if (e.AddedItems.Count == 1)
            {
                ((CanSettings)canSignalsListBox.DataContext).SelectedSignal = ((CanSignal)e.AddedItems[0]);
            }
        }
    }
}
