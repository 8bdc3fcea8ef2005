using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>This class is used to work out the zoom level to apply to the canvas.</summary>
    public class ZoomLevelConverter : IMultiValueConverter
    {
        /// <summary>
        /// This is resolved once, when the converter is created, so the SceneCanvas resource must
        /// exist before this converter is built.
        /// </summary>
        private SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];

        /// <summary>Converts the inputs into a zoom level to apply to the canvas.</summary>
        /// <param name="values">The input values.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The zoom level to apply to the canvas.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double zoom = 1.0;
            // Unset bindings fall back to the shared scene canvas values. values[2] and values[3]
            // have no such fallback and must be doubles.
            ZoomLevelType level = (values[0] == DependencyProperty.UnsetValue) ? sc.ZoomLevel : (ZoomLevelType)values[0];
            Size canvasSize = (values[1] == DependencyProperty.UnsetValue) ? sc.CanvasSize : (Size)values[1];
            double actualWidth = (double)values[2];
            double actualHeight = (double)values[3];

            // Writing the fit scale here is a side effect that runs on every conversion, even when
            // a fixed zoom is chosen. For example, a 960x540 area over a 1920x1080 canvas gives
            // min(0.5, 0.5)*100 = 50. The int cast truncates, so 0.499 becomes 49.
            sc.ZoomToFitScale = (int)(Math.Min(actualWidth / canvasSize.Width, actualHeight / canvasSize.Height) * 100d);

            if (level != ZoomLevelType.FitToScreen)
            {
                // Fixed zoom levels are stored as percentages in the enum value. For example, a
                // value of 200 gives 2.0.
                zoom = (int)level / 100d;
            }
            else
            {
                // Using the truncated integer percentage keeps the zoom equal to the scale that
                // was just stored.
                zoom = sc.ZoomToFitScale / 100d;
            }

            return zoom;
        }

        /// <summary>Not supported for this converter.</summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetTypes">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <exception cref="NotImplementedException">This exception is not supported for this converter.</exception>
        /// <returns>Nothing as we throw.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Not supported by this converter.
            throw new NotImplementedException();
        }
    }
}
