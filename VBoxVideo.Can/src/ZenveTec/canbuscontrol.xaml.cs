/*
 * A user control with a CanSettings dependency property. Whenever that property changes, the
 * control's DataContext is set to the new value, so bindings in its XAML resolve against those
 * settings.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    public partial class CanBusControl : UserControl
    {
        public static readonly DependencyProperty CanSettingsProperty = DependencyProperty.Register(
            "CanSettings", typeof(CanSettings), typeof(CanBusControl), 
            new PropertyMetadata(null, OnCanSettingsChanged));

        private static void OnCanSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CanBusControl control)
            {
                // Assigning null here sets a local null DataContext rather than restoring an
                // inherited one.
                control.DataContext = e.NewValue;
            }
        }

        public CanSettings CanSettings
        {
            get => (CanSettings)GetValue(CanSettingsProperty);
            set => SetValue(CanSettingsProperty, value);
        }

        public CanBusControl()
        {
            InitializeComponent();
        }
    }
}
