/*
 * Converts a FieldOfView into the fraction of the frame kept after cropping, for one-way bindings,
 * and can scale that fraction by a number given as the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ZenveTec.Settings;

namespace ZenveTec
{
    class FovToCropFractionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value other than Medium or Narrow, including a value that is not a FieldOfView,
            // keeps the multiplier at 1, so the fraction is 1.
            double multiplier = 1;
            if (value is FieldOfView fov)
            {
                switch (fov)
                {
                    case FieldOfView.Medium:
                        {
                            multiplier = 1.33;
                            break;
                        }
                    case FieldOfView.Narrow:
                        {
                            multiplier = 1.82;
                            break;
                        }
                }
            }

            // Example: Medium gives 1 / 1.33 ≈ 0.752, and Narrow gives 1 / 1.82 ≈ 0.549.
            double defaultCropFraction = 1 / multiplier;

            // The parameter is parsed with the invariant culture, so "0.5" always means one half;
            // with Medium the result is about 0.376. A parameter that does not parse is ignored.
            if (parameter is string locationString && double.TryParse(locationString, NumberStyles.Float, CultureInfo.InvariantCulture, out double location))
            {
                return defaultCropFraction * location;
            }

            return defaultCropFraction;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
