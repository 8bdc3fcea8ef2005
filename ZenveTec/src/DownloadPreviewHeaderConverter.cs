/*
 * Picks the header image resource for a download-preview item: DownloadingPreviewImage when the
 * bound value is boolean true, DownloadPreviewImage otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Racelogic.Utilities;
using ZenveTec.Properties;

namespace ZenveTec;

internal class DownloadPreviewHeaderConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that fails the IsOfType<bool> check takes the DownloadPreviewImage branch before
        // the cast can run.
        return !value.IsOfType<bool>() || !(bool)value ? Resources.DownloadPreviewImage : Resources.DownloadingPreviewImage;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
