/*
 * Multi-binding converter that gives the step for a point edit box. The first value is a
 * snap-to-grid flag and the second a GridSpacingType. The result is the spacing's integer value on
 * both axes when snapping is on, and (1,1) otherwise or when either value is unset. Converting
 * back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZenveTec
{
    public class PointEditBoxSmallChangeConverter : IMultiValueConverter
    {
        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            Point value = new Point(1, 1);
            if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
            {
                bool snapToGrid = false;
                if (values[0] is bool b)
                {
                    snapToGrid = b;
                }

                if (snapToGrid && values[1] is GridSpacingType type)
                {
                    GridSpacingType gridSpacingType = type;
                    // Both axes use the enum's integer value as the step.
                    value = new Point((int)gridSpacingType, (int)gridSpacingType);
                }
            }

            return value;
        }

        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
