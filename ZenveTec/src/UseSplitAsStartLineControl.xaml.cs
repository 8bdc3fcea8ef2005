/*
 * Backs a control's view with two one-way converters for split points. One filters a list of
 * SplitPoint down to those of type SplitTime, and the other turns one SplitPoint into display
 * text. Both return null when given a value of any other type, and both throw if a binding tries
 * to convert back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Racelogic.Core;
using Racelogic.DataSource;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for UseSplitAsStartLineControl.xaml
    /// </summary>
    public partial class UseSplitAsStartLineControl
    {
        public UseSplitAsStartLineControl()
        {
            this.InitializeComponent();
        }
    }

    internal class GetSplitsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, or any value that is not an IList<SplitPoint>, yields null rather than an
            // empty list.
            if (!(value is IList<SplitPoint> splits))
            {
                return null;
            }
            // Only intermediate splits are listed; the finish line is left out
            return splits.Where(s => s.Type == SplitType.SplitTime).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings may use this converter, because pushing a value back throws.
            throw new NotSupportedException();
        }
    }

    internal class GetSplitNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is SplitPoint split))
            {
                return null;
            }

            // Joins the type's localised text and the name with one space, so a split named "T1"
            // shows as that text, a space, then "T1".
            return split.Type.LocalisedString(false) + " " + split.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
