/*
 * Shows the settings of one picture-in-picture camera, bound through the Camera property. It
 * computes FovTextMinWidth, the width of the widest field-of-view option text as displayed, so the
 * XAML can size to it. The width is recomputed when the combo box loads and whenever its
 * ItemsSource changes. Each item's friendly name is measured in the combo box's own font.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Racelogic.WPF.Utilities;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for VideoCamControl.xaml
    /// </summary>
    public partial class VideoCamControl : UserControl
    {
        /// <summary>
        /// One converter instance, shared by all controls, turns each item into the text that is
        /// measured.
        /// </summary>
        private static readonly EnumToFriendlyNameConverter _nameConverter = new EnumToFriendlyNameConverter();
        public static readonly DependencyProperty CameraProperty = DependencyProperty.Register(nameof(Camera), typeof(IPictureInPicture), typeof(VideoCamControl), new PropertyMetadata(null));

        /// <summary>
        /// Stays at 0 until the combo box has been measured.
        /// </summary>
        public static readonly DependencyProperty FovTextMinWidthProperty =
            DependencyProperty.Register(
                nameof(FovTextMinWidth),
                typeof(double),
                typeof(VideoCamControl),
                new PropertyMetadata(0.0)
            );

        public VideoCamControl()
        {
            InitializeComponent();
            fovComboBox.Loaded += (s, e) => UpdateFovTextMinWidth();

            // ComboBox has no event for ItemsSource changes, so a property descriptor supplies the
            // value-changed callback.
            var dpd = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ComboBox));
            dpd?.AddValueChanged(fovComboBox, (s, e) => UpdateFovTextMinWidth());
        }

        public double FovTextMinWidth
        {
            get => (double)GetValue(FovTextMinWidthProperty);
            set => SetValue(FovTextMinWidthProperty, value);
        }

        public IPictureInPicture Camera
        {
            get { return (IPictureInPicture)GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }

        private void UpdateFovTextMinWidth()
        {
            // Without an items source the width is reset to 0.
            if (fovComboBox.ItemsSource is not System.Collections.IEnumerable items)
            {
                FovTextMinWidth = 0;
                return;
            }

            // Text is measured with the combo box's own font so the result matches what it draws.
            // The black brush has no effect on the width.
            Typeface typeface = new Typeface(fovComboBox.FontFamily, fovComboBox.FontStyle, fovComboBox.FontWeight, fovComboBox.FontStretch);
            double fontSize = fovComboBox.FontSize;
            var culture = System.Globalization.CultureInfo.CurrentCulture;

            double maxWidth = 0;
            foreach (var item in items)
            {
                // Falls back to ToString when the converter does not return a string.
                string content = _nameConverter.Convert(item, typeof(string), null, culture) is string s ? s : item.ToString();
                FormattedText formattedText = new FormattedText(
                    content,
                    culture,
                    System.Windows.FlowDirection.LeftToRight,
                    typeface,
                    fontSize,
                    System.Windows.Media.Brushes.Black);

                if (formattedText.Width > maxWidth)
                    maxWidth = formattedText.Width;
            }

            // Rounded up so fractional widths do not clip the text; for example, 57.3 becomes 58.
            FovTextMinWidth = Math.Ceiling(maxWidth);
        }
    }
}
