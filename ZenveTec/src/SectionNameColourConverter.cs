/*
 * Colours settings section names in a multi-binding: flagged sections get a red brush, and all
 * others get the application's default text brush.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ZenveTec;

public class SectionNameColourConverter : IMultiValueConverter
{
    /// <summary>
    /// Read once, when the converter is created, from the GeneralSettings resource.
    /// </summary>
    private bool dataSourceIsEditable = ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).VbController.IsDataSourceEditable;

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Returns UnsetValue when there are no values or the first one is unset, so the binding
        // gets no brush.
        if (values is not { Length: >= 1 } || values[0] == DependencyProperty.UnsetValue)
        {
            return DependencyProperty.UnsetValue;
        }

        var returnValue = (SolidColorBrush)Application.Current.Resources["DefaultTextColour"];

        if (values[0] is GeneralSettingSection item)
        {
            switch (item)
            {
                case GeneralSettingSection.StaticTarget:
                case GeneralSettingSection.Satellites:
                case GeneralSettingSection.GeoFencing:
                case GeneralSettingSection.Ethernet:
                    returnValue = Brushes.Red;
                    break;

                // VbController turns red only when its data source cannot be edited.
                case GeneralSettingSection.VbController:
                    if (!dataSourceIsEditable)
                    {
                        returnValue = Brushes.Red;
                    }

                    break;
            }
        }

        return returnValue;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // Only one-way conversion is supported.
        throw new NotSupportedException();
    }
}
