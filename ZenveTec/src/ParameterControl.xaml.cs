/*
 * Code-behind for a WPF user control that exposes a bindable IsSeparatorVisible flag and keeps
 * four list boxes sorted as their source collections change. The constructor builds the XAML tree
 * first. It then subscribes to CollectionChanged on the OBD signals, the maths equations and two
 * CAN settings objects, each fetched from application resources by key. Each handler moves to the
 * UI dispatcher and replaces the matching list box's sort with a single ascending sort on the
 * items.
 */
using System.Windows;
using System.Windows.Controls;
using ZenveTec;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ParameterControl.xaml
    /// </summary>
    public partial class ParameterControl : UserControl
    {
        /// <summary>
        /// The default metadata value is true, so the separator shows unless a binding or setter
        /// turns it off.
        /// </summary>
        public static readonly DependencyProperty IsSeparatorVisibleProperty = DependencyProperty.Register(
            "IsSeparatorVisible",
            typeof(bool),
            typeof(ParameterControl),
            new PropertyMetadata(true));

        public bool IsSeparatorVisible
        {
            // Bindings and styles read and write the dependency property directly, so logic placed
            // in these accessors would not run for them.
            get => (bool)GetValue(IsSeparatorVisibleProperty);
            set => SetValue(IsSeparatorVisibleProperty, value);
        }

        public ParameterControl()
        {
            // Creates the named list boxes that the handlers below refer to.
            InitializeComponent();

            ((ObdSettings)Application.Current.Resources["ObdSettings"]).Signals.CollectionChanged += (s, e) =>
            {
                // Invoke runs the work synchronously on the UI thread, because a list box's Items
                // view may only be touched there, even when the collection changes on another
                // thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Clearing first keeps exactly one sort description, and adding it again makes
                    // the view re-sort with the new items.
                    obdListBox.Items.SortDescriptions.Clear();
                    // An empty property name sorts on the items themselves, so the items must be
                    // comparable.
                    obdListBox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("", System.ComponentModel.ListSortDirection.Ascending));
                });
            };

            ((MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"]).Equations.CollectionChanged += (s, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    mathsListBox.Items.SortDescriptions.Clear();
                    mathsListBox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("", System.ComponentModel.ListSortDirection.Ascending));
                });
            };

            ((Settings.CanSettings)Application.Current.Resources["CanSettings"]).Signals.CollectionChanged += (s, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    canListBox.Items.SortDescriptions.Clear();
                    canListBox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("", System.ComponentModel.ListSortDirection.Ascending));
                });
            };

            ((Settings.CanSettings)Application.Current.Resources["CanSettings2"]).Signals.CollectionChanged += (s, e) =>
            {
                // The second CAN settings resource feeds its own list box, separate from the first
                // bus.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    can2ListBox.Items.SortDescriptions.Clear();
                    can2ListBox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("", System.ComponentModel.ListSortDirection.Ascending));
                });
            };
        }
    }
}
