/*
 * Builds the text shown for a split from three bound values: the split list, the split itself and
 * a flag that chooses the start/finish form. A wrong value count, an unset value or a value of an
 * unexpected type yields an empty string, and conversion works one way only.
 */
using Racelogic.DataSource;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZenveTec
{
  public class SplitDescriptionConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      string str = "";
      if (values.Length == 3 && values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue && values[2] != DependencyProperty.UnsetValue)
      {
        ReadOnlyCollection<SplitPoint> readOnlyCollection = values[0] as ReadOnlyCollection<SplitPoint>;
        if (readOnlyCollection != null)
        {
          SplitPoint splitPoint = values[1] as SplitPoint;
          if (splitPoint != null)
          {
            if ((bool) values[2])
            {
              // Position counted from 1: the third split in the list gives 3, and a split missing
              // from the list gives 0.
              int num = readOnlyCollection.IndexOf(splitPoint) + 1;
              str = string.Format("{0} {1} ( {2}, {3} )", (object) Properties.Resources.SplitType_StartFinish, (object) num, (object) splitPoint.LatitudeMinutes, (object) splitPoint.LongitudeMinutes);
            }
            else
              str = splitPoint.Description;
          }
        }
      }
      return (object) str;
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
