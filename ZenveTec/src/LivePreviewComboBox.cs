using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    ///     ComboBox control with support for showing items with a special template
    ///     while the dropdown is opened or an item is highlighted with the mouse cursor.
    /// </summary>
    public class LivePreviewComboBox : ComboBox, INotifyPropertyChanged
    {
        /// <summary>
        ///     Identifies the <see cref="LivePreviewItem" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty LivePreviewItemProperty =
            DependencyProperty.Register("LivePreviewItem", typeof(object), typeof(LivePreviewComboBox),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        ///     Identifies the LivePreviewTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty LivePreviewTemplateProperty =
            DependencyProperty.Register("LivePreviewTemplate", typeof(DataTemplate), typeof(LivePreviewComboBox),
                new UIPropertyMetadata(null));

        /// <summary>
        ///     Initializes a new instance of the <see cref="LivePreviewComboBox" /> class.
        /// </summary>
        public LivePreviewComboBox()
        {
            // The descriptor is needed because ComboBox exposes no dedicated event for
            // IsDropDownOpen changes.
            var descriptor = DependencyPropertyDescriptor
                .FromProperty(IsDropDownOpenProperty, typeof(LivePreviewComboBox));

            // The handler is removed while the combo box is unloaded and registered again when it
            // is loaded, so the descriptor does not keep this combo box alive after it is closed.
            descriptor.AddValueChanged(this, OnDropDownOpenChanged);
            Loaded += (s, e) =>
            {
                descriptor.RemoveValueChanged(this, OnDropDownOpenChanged);
                descriptor.AddValueChanged(this, OnDropDownOpenChanged);
            };
            Unloaded += (s, e) => descriptor.RemoveValueChanged(this, OnDropDownOpenChanged);
        }

        /// <summary>
        ///     Gets or sets the currently previewing item.
        /// </summary>
        /// <value>The currently previewing item.</value>
        public object LivePreviewItem
        {
            get => GetValue(LivePreviewItemProperty);
            set
            {
                // Captured before SetValue so listeners to PropertyChanged can compare the
                // previous and the new preview item.
                OldLivePreviewItem = LivePreviewItem;
                SetValue(LivePreviewItemProperty, value);
                // Raised on every assignment, even when the value is unchanged, so each highlight
                // change notifies listeners.
                OnNotify("LivePreviewItem");
            }
        }

        public object OldLivePreviewItem { get; private set; }

        /// <summary>
        ///     Returns a value of the provided dependency property.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>The value for the property.</returns>
        public static DataTemplate GetLivePreviewTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(LivePreviewTemplateProperty);
        }

        /// <summary>
        ///     Sets the value for the provided property.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetLivePreviewTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(LivePreviewTemplateProperty, value);
        }

        /// <summary>
        ///     Creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns>A <see cref="DependencyObject" /> object.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each generated item container gets a highlight listener, letting hover over an item
            // update the preview before it is chosen.
            var container = base.GetContainerForItemOverride();

            if (container is ComboBoxItem item)
            {
                var descriptor = DependencyPropertyDescriptor
                    .FromProperty(ComboBoxItem.IsHighlightedProperty, typeof(ComboBoxItem));

                descriptor.AddValueChanged(item, OnItemHighlighted);
            }

            return container;
        }

        /// <summary>
        ///     Raises the <see cref="Selector.SelectionChanged" /> event.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Set before the base call so handlers of SelectionChanged already see the preview
            // matching the new selection.
            LivePreviewItem = SelectedItem;
            base.OnSelectionChanged(e);
        }

        private void OnItemHighlighted(object sender, EventArgs e)
        {
            var comboBox = sender as ComboBoxItem;

            // Only a gain of highlight updates the preview; losing it is ignored so the last
            // hovered item stays shown.
            if (comboBox is not null && comboBox.IsHighlighted)
            {
                // Uses the container's DataContext, which is the data item for generated
                // containers, not the container itself.
                LivePreviewItem = comboBox.DataContext;
            }
        }

        private void OnDropDownOpenChanged(object sender, EventArgs e)
        {
            // Closing the drop-down without picking reverts the preview to the current selection,
            // discarding hover previews.
            if (!IsDropDownOpen)
            {
                LivePreviewItem = SelectedItem;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged is not null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }
}
