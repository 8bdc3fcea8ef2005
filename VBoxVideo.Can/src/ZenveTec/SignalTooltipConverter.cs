/*
 * Yields a tooltip text, taken from the converter parameter, only for a signal that is not known
 * and whose record id is not one of the two CAN FD kinds; in every other case it returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Racelogic.FileRoutines.RacelogicDataFile.VbbFile;

namespace ZenveTec
{
    class SignalTooltipConverter : IMultiValueConverter
    {
        private static bool IsCanFD(RecordId id)
        {
            return id == RecordId.CanFdSignalValues || id == RecordId.CanFdSignalValuesWithInterp;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is RecordId id && values[1] is bool isKnown && parameter is string parameterString)
            {
                // A known signal, or either CAN FD record id, gets a null tooltip.
                if (!isKnown && !IsCanFD(id))
                {
                    return parameterString;
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
