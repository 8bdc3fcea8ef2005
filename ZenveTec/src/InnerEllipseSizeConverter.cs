namespace ZenveTec
{
  using System;
  using System.Globalization;
  using System.Windows.Data;

  /// <summary>
  /// Class for binding of inner ellipse size with outer ellpise size.
  /// </summary>
  class InnerEllipseSizeConverter : IValueConverter
  {
    /// <summary>
    /// This will allow binding of inner ellipse size in the range property a few pixels smaller than 
    /// its parent ellipse, in order to be able to see the parent.
    /// </summary>
    /// <param name="value">The outer ellipse size.</param>
    /// <param name="targetType">Not Used.</param>
    /// <param name="parameter">Not Used.</param>
    /// <param name="culture">Not Used.</param>
    /// <returns>The size of the inner ellipse.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The value must be a boxed double or the cast throws. An outer size of 2 gives 0, and
      // anything smaller gives a negative size.
      return (double)value - 2;
    }

    /// <summary>
    /// Not used.
    /// </summary>
    /// <param name="value">Not Used.</param>
    /// <param name="targetType">Not Used.</param>
    /// <param name="parameter">Not Used.</param>
    /// <param name="culture">Not Used.</param>
    /// <returns>Not used.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
