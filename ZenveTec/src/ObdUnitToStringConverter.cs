namespace ZenveTec
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using Racelogic.Core;
    using Racelogic.DataSource;
    using Racelogic.Utilities;
    using ObdUnitTypes = Racelogic.DataSource.ObdUnitTypes;

    /// <summary>
    /// Defines methods for OBD Unit conversions.
    /// </summary>
    public class ObdUnitToStringConverter : IValueConverter
    {
        /// <summary>
        /// Returns localised string for Obd unit provided.
        /// </summary>
        /// <param name="value">ObdUnitType array</param>
        /// <param name="targetType">String</param>
        /// <param name="parameter">null</param>
        /// <param name="culture">null</param>
        /// <returns>String</returns>
        public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string returnUnit = string.Empty;
            
            // An unset binding value returns an empty string.
            if (value != DependencyProperty.UnsetValue)
            {
                // A single unit gives one localised name; otherwise the value must be an array of
                // units and a list of names is returned, and any other type throws.
                if (value is Tuple<ObdUnitTypes, double>)
                {
                    return ((Tuple<ObdUnitTypes, double>)value).Item1.LocalisedString();
                }
                else
                {
                    Tuple<ObdUnitTypes, double>[] units = (Tuple<ObdUnitTypes, double>[])value;
                    List<string> unitsString = new List<string>(units.Length);
                    foreach (Tuple<ObdUnitTypes, double> unit in units)
                    {
                        unitsString.Add(unit.Item1.LocalisedString());
                    }

                    return unitsString;
                }
            }

            return returnUnit;
        }

        /// <summary>
        /// If the ObdUnitType is chosen, we only want to take the type but as we might have multiple convert functions for a few ObdUnitTypes
        /// we take the one which relates to the selected ObdUnitType - by doing this, we can get the conversion factor without having a binding issue
        /// with the editable combo box - which wouldn't like to get an array of ObdUnitTypes back.
        /// </summary>
        /// <param name="value">String representing converted ObdUnitType.</param>
        /// <param name="targetType">ObdUnitType.</param>
        /// <param name="parameter">Null.</param>
        /// <param name="culture">Null.</param>
        /// <returns>ObdUnitTypes.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each known localised name maps to its unit and a factor; a string that matches none
            // leaves null.
            Tuple<ObdUnitTypes, double> convertedUnit = null;
            string receivedString = (string)value;

            if (string.Equals(ObdUnitTypes.BarGauge.LocalisedString(), receivedString))
            {
                // Bar gauge factor is PSI-to-bar divided by PSI-to-kPa, so it turns a kPa value
                // into bar.
                convertedUnit = new Tuple<ObdUnitTypes, double>(ObdUnitTypes.BarGauge, PressureConstants.DefaultPsiToBar / PressureConstants.DefaultPsiToKiloPascal);
            }

            if (string.Equals(ObdUnitTypes.Kph.LocalisedString(), receivedString))
            {
                convertedUnit = new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Kph, 1);
            }

            if (string.Equals(ObdUnitTypes.Celsius.LocalisedString(), receivedString))
            {
                // Factor is one default temperature unit expressed in Celsius.
                convertedUnit = new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Celsius, TemperatureConstants.ConvertFromDefaultTemperatureUnit(1, TemperatureUnit.Celcius));
            }

            if (string.Equals(ObdUnitTypes.KiloPascal.LocalisedString(), receivedString))
            {
                convertedUnit = new Tuple<ObdUnitTypes, double>(ObdUnitTypes.KiloPascal, 1);
            }

            if (string.Equals(ObdUnitTypes.KiloWatt.LocalisedString(), receivedString))
            {
                convertedUnit = new Tuple<ObdUnitTypes, double>(ObdUnitTypes.KiloWatt, 1);
            }

            if (string.Equals(ObdUnitTypes.Newton.LocalisedString(), receivedString))
            {
                convertedUnit = new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Newton, 1);
            }

            if (string.Equals(ObdUnitTypes.Millibar.LocalisedString(), receivedString))
            {
                // Millibar is the bar factor times 1000.
                convertedUnit = new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Millibar, 1000 * PressureConstants.DefaultPsiToBar / PressureConstants.DefaultPsiToKiloPascal);
            }

            if (string.Equals(ObdUnitTypes.Mph.LocalisedString(), receivedString))
            {
                convertedUnit = new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Mph, SpeedConstants.DefaultKilometresPerHourToMilesPerHour);
            }

            if (string.Equals(ObdUnitTypes.Rpm.LocalisedString(), receivedString))
            {
                convertedUnit = new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Rpm, 1);
            }

            if (string.Equals(ObdUnitTypes.Psi.LocalisedString(), receivedString))
            {
                // Psi is the reciprocal of PSI-to-kPa, which turns kPa into psi.
                convertedUnit = new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Psi, 1 / PressureConstants.DefaultPsiToKiloPascal);
            }

            if (string.Equals(ObdUnitTypes.Percent.LocalisedString(), receivedString))
            {
                convertedUnit = new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Percent, 1);
            }

            // An empty or null string returns null without a message.
            if (convertedUnit == null && !string.IsNullOrEmpty(receivedString))
            {
                MessageBox.Show("ObdUnitToStringConverter.ConvertBack() - Unhandled ObdUnitType");
            }

            return convertedUnit;
        }
    }
}
