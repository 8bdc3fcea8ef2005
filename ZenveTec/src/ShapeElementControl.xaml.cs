/*
 * Hosts the shape settings control and a one-way converter that turns an element's actual width,
 * height and shape type into the largest line thickness to offer.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ShapeElementControl.xaml
    /// </summary>
	public partial class ShapeElementControl
    {
		public ShapeElementControl()
        {
            this.InitializeComponent();
        }
    }

	internal class MaximumLineThicknessConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// A wrong value count or wrong value types leave the binding target unchanged.
			if (values.Length != 3)
			{
				return Binding.DoNothing;
			}

			if (values[0] is double && values[1] is double)
			{
				double actualWidth = (double)values[0];
				double actualHeight = (double)values[1];
				var shape = values[2];

				if (shape is ShapeType)
				{
					if ((ShapeType)shape == ShapeType.Line)
					{
						// A line on a square element gets its side minus one; otherwise it gets
						// the shorter side, so 200 by 10 gives 10.
						return actualWidth == actualHeight ? 
							actualWidth -1: 
							Math.Min(actualWidth, actualHeight);
					}
					else
					{
                        // Other shapes keep three thicknesses per side, matching MinimumSize.
                        // Example: 100 by 40 gives floor(40 / 3) = 13.
                        return Math.Floor(Math.Min(actualWidth, actualHeight) / ShapeElement.MaximumLineThicknessScale);
					}
				}
			}

			return Binding.DoNothing;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
