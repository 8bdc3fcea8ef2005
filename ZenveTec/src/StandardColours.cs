/*
 * Builds a fixed ObservableCollection of Xceed ColorItem entries, each named after a matching
 * System.Drawing named colour or, failing that, after its hex ARGB value. The constructor adds the
 * entries in a set order, grouped by blank lines, and that order is the order the collection
 * exposes. GetColourItem does the naming for each entry by scanning every KnownColor value for an
 * exact ARGB match.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using Xceed.Wpf.Toolkit;

namespace ZenveTec
{
    public class StandardColours : ObservableCollection<ColorItem>
	{
        /// <summary>
        /// Read once per type from the KnownColor enum and reused for every entry, so each lookup
        /// walks the same list of named colours. System colours are in the list until the check
        /// below skips them.
        /// </summary>
        private static Array KnownColours = Enum.GetValues(typeof(KnownColor));

        public StandardColours()
		{
			// Every entry passes 255 as alpha, so the whole palette is opaque. Insertion order
			// here is the order items appear in the collection.
			this.Add(GetColourItem(255, 50, 0, 0));
			this.Add(GetColourItem(255, 51, 25, 0));
			this.Add(GetColourItem(255, 51, 51, 0));
			this.Add(GetColourItem(255, 1, 51, 0));
			this.Add(GetColourItem(255, 0, 51, 52));
			this.Add(GetColourItem(255, 0, 25, 50));
			this.Add(GetColourItem(255, 0, 0, 50));
			this.Add(GetColourItem(255, 24, 0, 54));
			this.Add(GetColourItem(255, 50, 0, 51));

			this.Add(GetColourItem(255, 0, 0, 0));
			this.Add(GetColourItem(255, 103, 0, 0));
			this.Add(GetColourItem(255, 102, 50, 0));
			this.Add(GetColourItem(255, 101, 102, 0));
			this.Add(GetColourItem(255, 0, 102, 0));
			this.Add(GetColourItem(255, 0, 103, 102));
			this.Add(GetColourItem(255, 0, 52, 102));
			this.Add(GetColourItem(255, 1, 0, 102));
			this.Add(GetColourItem(255, 51, 0, 101));
			this.Add(GetColourItem(255, 102, 0, 102));

			this.Add(GetColourItem(255, 32, 32, 32));
			this.Add(GetColourItem(255, 154, 0, 0));
			this.Add(GetColourItem(255, 153, 75, 1));
			this.Add(GetColourItem(255, 103, 101, 0));
			this.Add(GetColourItem(255, 0, 153, 0));
			this.Add(GetColourItem(255, 0, 152, 157));
			this.Add(GetColourItem(255, 0, 76, 152));
			this.Add(GetColourItem(255, 3, 0, 150));
			this.Add(GetColourItem(255, 76, 0, 153));
			this.Add(GetColourItem(255, 153, 0, 153));


			this.Add(GetColourItem(255, 65, 63, 64));
			this.Add(GetColourItem(255, 204, 0, 1));
			this.Add(GetColourItem(255, 205, 102, 0));
			this.Add(GetColourItem(255, 203, 205, 0));
			this.Add(GetColourItem(255, 1, 204, 0));
			this.Add(GetColourItem(255, 1, 203, 203));
			this.Add(GetColourItem(255, 2, 102, 200));
			this.Add(GetColourItem(255, 0, 0, 204));
			this.Add(GetColourItem(255, 102, 0, 205));
			this.Add(GetColourItem(255, 203, 2, 204));

			this.Add(GetColourItem(255, 96, 96, 96));
			this.Add(GetColourItem(255, 255, 0, 0));
			this.Add(GetColourItem(255, 255, 165, 0));
			this.Add(GetColourItem(255, 255, 255, 0));
			this.Add(GetColourItem(255, 0, 255, 0));
			this.Add(GetColourItem(255, 0, 255, 255));
			this.Add(GetColourItem(255, 0, 128, 255));
			this.Add(GetColourItem(255, 0, 0, 255));
			this.Add(GetColourItem(255, 128, 0, 255));
			this.Add(GetColourItem(255, 255, 0, 255));

			this.Add(GetColourItem(255, 128, 128, 128));
			this.Add(GetColourItem(255, 255, 51, 52));
			this.Add(GetColourItem(255, 255, 153, 52));
			this.Add(GetColourItem(255, 254, 255, 49));
			this.Add(GetColourItem(255, 52, 255, 49));
			this.Add(GetColourItem(255, 50, 255, 252));
			this.Add(GetColourItem(255, 51, 153, 254));
			this.Add(GetColourItem(255, 50, 51, 255));
			this.Add(GetColourItem(255, 153, 52, 254));
			this.Add(GetColourItem(255, 254, 51, 255));

			this.Add(GetColourItem(255, 160, 160, 160));
			this.Add(GetColourItem(255, 255, 102, 104));
			this.Add(GetColourItem(255, 255, 177, 102));
			this.Add(GetColourItem(255, 253, 255, 100));
			this.Add(GetColourItem(255, 102, 255, 102));
			this.Add(GetColourItem(255, 101, 255, 255));
			this.Add(GetColourItem(255, 102, 178, 254));
			this.Add(GetColourItem(255, 102, 101, 254));
			this.Add(GetColourItem(255, 178, 101, 255));
			this.Add(GetColourItem(255, 255, 101, 255));

			this.Add(GetColourItem(255, 192, 192, 192));
			this.Add(GetColourItem(255, 255, 152, 153));
			this.Add(GetColourItem(255, 255, 203, 153));
			this.Add(GetColourItem(255, 254, 255, 153));
			this.Add(GetColourItem(255, 153, 255, 153));
			this.Add(GetColourItem(255, 152, 255, 255));
			this.Add(GetColourItem(255, 153, 205, 255));
			this.Add(GetColourItem(255, 154, 153, 255));
			this.Add(GetColourItem(255, 221, 160, 221));
			this.Add(GetColourItem(255, 255, 153, 255));

			this.Add(GetColourItem(255, 224, 224, 224));
			this.Add(GetColourItem(255, 255, 192, 203));
			this.Add(GetColourItem(255, 255, 229, 207));
			this.Add(GetColourItem(255, 255, 255, 203));
			this.Add(GetColourItem(255, 205, 255, 202));
			this.Add(GetColourItem(255, 205, 255, 255));
			this.Add(GetColourItem(255, 203, 229, 254));
			this.Add(GetColourItem(255, 204, 204, 254));
			this.Add(GetColourItem(255, 228, 204, 254));
			this.Add(GetColourItem(255, 254, 204, 203));

			this.Add(GetColourItem(255, 255, 255, 255));
		}

		private ColorItem GetColourItem(byte a, byte r, byte g, byte b)
		{
			// Default name is the four bytes as two-digit uppercase hex, alpha first. For example,
			// a 255, r 16, g 32, b 10 gives "#FF10200A".
			string name =
				$"#{a:X2}{r:X2}{g:X2}{b:X2}";

            // The loop checks every named colour and does not stop at the first match, so when
            // several share the same ARGB the last in enum order supplies the name. System colours
            // are skipped because their values depend on the current system settings rather than
            // fixed bytes.
            foreach (KnownColor colour in KnownColours)
			{
                var color = Color.FromKnownColor(colour);
                if (!color.IsSystemColor &&
					a == color.A &&
					r == color.R &&
					g == color.G &&
					b == color.B)
				{
					name = color.Name;
				}
			}
            // The lookup uses System.Drawing.Color, but the item needs a WPF
            // System.Windows.Media.Color, so one is rebuilt here from the same four bytes.
            return new ColorItem(System.Windows.Media.Color.FromArgb(a, r, g, b), name);
		}
	}
}
