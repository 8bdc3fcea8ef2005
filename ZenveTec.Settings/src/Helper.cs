/*
 * Static helpers for a settings layer that turn stored text into WPF values and back, measure text
 * for fixed-width overlay rendering, and build identifier strings for CAN, OBD and lidar channels.
 * The measuring helpers create a FormattedText per character and round its width up to a whole
 * unit; GetFixedCharacterWidths finds the widest digit and sign, the values that
 * Font.GetDynamicTextSize takes as its spaceWidth and signWidth. Font keys round-trip through
 * GetFontName and SetFont, whose colour text goes through LoadColour, which shares
 * GetValuesFromParenthesis with the size and location parsers. Equation text in eqn{...;...} form
 * is rewritten by GetMathsEquation into call form, and its ds: sources are read by
 * ParseMathsDataSources. GetVciBin matches CAN signals to bins using attribute strings from
 * GetSignalAttributesAsString, whose ranges come from GetCanChannelMaxMinValues.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Racelogic.Core;
using Racelogic.DataSource;
using Racelogic.DataSource.CanFd;
using Racelogic.MathsChannel;
using Racelogic.Utilities;
using Racelogic.WPF.Controls;
using DataFormat = Racelogic.DataSource.DataFormat;

namespace ZenveTec.Settings
{
    public static class Helper
    {
        #region Constants

        public static readonly string PiPBorderImageName = "pipborder";

        public static readonly string PiPBackgroundImageName = "pipbackground";

        /// <summary>
        /// Speed factors multiply a value in metres per second; 3.6 turns 10 m/s into 36 km/h. They
        /// are kept as invariant-format text so they can be written out as scaling values and
        /// parsed back with CultureInfo.InvariantCulture, as GetDistanceScaling does.
        /// </summary>
        public const string KmhScaling = "3.6";

        public const string MphScaling = "2.236936292054402";

        public const string MetresPerSecondScaling = "1.0";

        public const string KnotsScaling = "1.943844492440605";

        public const string FeetPerSecondScaling = "3.280839895013123";

        /// <summary>
        /// Acceleration factors multiply metres per second squared; GScaling is the reciprocal of
        /// standard gravity 9.80665, so 9.80665 m/s² gives about 1 g.
        /// </summary>
        public const string MetresPerSecondSquaredScaling = "1.0";

        public const string FeetPerSecondSquaredScaling = "3.280839895013123";

        public const string GScaling = "0.1019716213";

        /// <summary>
        /// Distance factors multiply metres; 1500 m times KmScaling gives 1.5 km.
        /// </summary>
        public const string MetresScaling = "1.0";

        public const string KmScaling = "0.001";

        public const string FeetScaling = "3.280839895013123";

        public const string MilesScaling = "0.000621371192237334";

        public const string NauticalMilesScaling = "0.0005399568034557235";

        #endregion

        /// <summary>
        /// Text measurement for fixed-width display, where digits, spaces and signs each get one
        /// shared width so a changing number keeps the same footprint. Only monospaced typefaces
        /// are accepted; the public measuring entry points throw otherwise.
        /// </summary>
        public static class Font
        {
            #region Methods

            /// <summary>
            /// Height comes from measuring the whole string at the given size, while width is built
            /// character by character through GetDynamicCharacterOffset with isMonospaced passed as
            /// true, so digits, spaces and, with raw CAN logging, A to F, N, S and W each add
            /// spaceWidth, '+' and '-' add signWidth, and any other character adds its own measured
            /// width. Example: "-12" with spaceWidth 8 and signWidth 6 gives width 22.
            /// </summary>
            public static Size GetDynamicTextSize(TypeFaceOptions typeFaceOptions, int sizeOfFont, string value, bool loggingRawCan, uint spaceWidth, uint signWidth)
            {
                uint width = 0;
                double height = 0;

                if (typeFaceOptions.IsMonospaced)
                {
                    GetFormattedText(value, typeFaceOptions, out _, out height, sizeOfFont: sizeOfFont);
                    width = 0;
                    foreach (var c in value)
                    {
                        GetDynamicCharacterOffset(c, GetDynamicCharacterWidth(c, typeFaceOptions, sizeOfFont), true, loggingRawCan, spaceWidth, signWidth, ref width);
                    }
                }
                else
                {
                    throw new Exception("Settings.Helper.GetDynamicTextSize() - Non monospaced fonts are not supported.");
                }

                return new Size(width, height);
            }

            /// <summary>
            /// Adds one character's advance to the running width. In monospaced mode the shared
            /// spaceWidth or signWidth replaces the measured characterWidth for the grouped
            /// characters; with isMonospaced false every character adds characterWidth. The raw CAN
            /// group here holds N, S and W as well as A to F.
            /// </summary>
            public static void GetDynamicCharacterOffset(char character, uint characterWidth, bool isMonospaced, bool loggingRawCan, uint spaceWidth, uint signWidth, ref uint width)
            {
                if ((character >= '0' && character <= '9') || character == ' ' || (loggingRawCan && ((character >= 'A' && character <= 'F') || character == 'N' || character == 'S' || character == 'W')))
                {
                    if (isMonospaced)
                    {
                        width += spaceWidth;
                    }
                    else
                    {
                        width += characterWidth;
                    }
                }
                else if (character == '+' || character == '-')
                {
                    if (isMonospaced)
                    {
                        width += signWidth;
                    }
                    else
                    {
                        width += characterWidth;
                    }
                }
                else
                {
                    width += characterWidth;
                }
            }

            /// <summary>
            /// Measures a single character at the given size and rounds its inked extent up to a
            /// whole unit through the private GetCharacterWidth.
            /// </summary>
            public static uint GetDynamicCharacterWidth(char character, TypeFaceOptions typeFaceOptions, int sizeOfFont)
            {
                return GetCharacterWidth(GetFormattedText(character.ToString(), typeFaceOptions, out _, out _, sizeOfFont: sizeOfFont));
            }

            /// <summary>
            /// Scans the full character set from GetRequiredCharacters and keeps the largest
            /// measured width among digits, the space and, when any CAN signal logs raw CAN, the
            /// letters A to F as monospaceWidth, and the wider of '+' and '-' as
            /// monospaceSignWidth. Both start at 0 and only grow.
            /// </summary>
            public static void GetFixedCharacterWidths(TypeFaceOptions typeFaceOptions, int sizeOfFont, CanSettings canSettings, out uint monospaceWidth, out uint monospaceSignWidth)
            {
                monospaceWidth = 0;
                monospaceSignWidth = 0;

                if (typeFaceOptions.IsMonospaced)
                {
                    // Has Logging Raw Can
                    var loggingRawCan = false;
                    // The loop stops at the first match, so loggingRawCan is true when any signal
                    // has LogRawCan set.
                    foreach (var canSignal in canSettings.Signals.Where(s => s.LogRawCan))
                    {
                        loggingRawCan = true;
                        break;
                    }

                    foreach (var c in GetRequiredCharacters(true, canSettings))
                    {
                        uint width;
                        // Characters outside these two groups do not affect either width; they are
                        // measured one by one when text is laid out.
                        if ((c >= '0' && c <= '9') || c == ' ' || (loggingRawCan && c >= 'A' && c <= 'F'))
                        {
                            width = GetCharacterWidth(typeFaceOptions, sizeOfFont, c);
                            if (width > monospaceWidth)
                            {
                                monospaceWidth = width;
                            }
                        }
                        else if (c == '+' || c == '-')
                        {
                            width = GetCharacterWidth(typeFaceOptions, sizeOfFont, c);
                            if (width > monospaceSignWidth)
                            {
                                monospaceSignWidth = width;
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception("Settings.Helper.GetDynamicTextSize() - Non monospaced fonts are not supported.");
                }
            }

            /// <summary>
            /// Builds the list of characters a font rendering must cover. Digits, signs and a few
            /// punctuation marks are always present. The full set adds both alphabets and more
            /// punctuation; the short set adds the current culture's decimal separator, the letters
            /// of "infa", the four compass texts from resources and, with raw CAN logging, the hex
            /// letters. Characters are not de-duplicated, so one can appear twice.
            /// </summary>
            public static string GetRequiredCharacters(bool generateFullCharacterSet, CanSettings canSettings)
            {
                // Has Logging Raw Can
                var loggingRawCan = false;
                foreach (var canSignal in canSettings.Signals.Where(s => s.LogRawCan))
                {
                    loggingRawCan = true;
                    break;
                }

                var sb = new System.Text.StringBuilder("0123456789+-"); // Numbers and Signs
                // Characters fixed size in all fonts
                sb.Append("/° ':;");
                sb.Append("\"");

                if (generateFullCharacterSet)
                {
                    for (var c = 'a'; c <= 'z'; c++)
                    {
                        sb.Append(c);
                    }

                    for (var c = 'A'; c <= 'Z'; c++)
                    {
                        sb.Append(c);
                    }

                    sb.Append(",._()\\@!#");
                }
                else
                {
                    // The separator follows CurrentCulture, so the short set differs between a
                    // culture using '.' and one using ','.
                    sb.Append(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    sb.Append("infa");
                    sb.Append(Properties.Hd2Resources.North);
                    sb.Append(Properties.Hd2Resources.South);
                    sb.Append(Properties.Hd2Resources.East);
                    sb.Append(Properties.Hd2Resources.West);

                    if (loggingRawCan)
                    {
                        // "E" comes with Properties.Hd2Resources.East when that text holds it, so
                        // it is added here only when it does not.
                        sb.Append(Properties.Hd2Resources.East.Contains('E') ? "ABCDF" : "ABCDEF"); // Raw CAN
                    }
                }

                return sb.ToString();
            }

            /// <summary>
            /// Formats c at the given size and measures it with the overhang-aware overload below.
            /// </summary>
            private static uint GetCharacterWidth(TypeFaceOptions typeFace, int sizeOfFont, char c)
            {
                return GetCharacterWidth(GetFormattedText(c.ToString(), typeFace, out _, out _, sizeOfFont: sizeOfFont));
            }

            /// <summary>
            /// Measures inked width: start moves left of 0 when OverhangLeading is negative, and
            /// end moves right of Width when OverhangTrailing is negative, so glyph parts drawn
            /// outside the advance box are counted. The span is rounded up to the next whole
            /// number. Example: Width 7.2, OverhangLeading -0.5, OverhangTrailing -0.3 give start
            /// -0.5, end 7.5 and span 8.0, returned as 8; a span of 7.3 also returns 8.
            /// </summary>
            private static uint GetCharacterWidth(FormattedText ft)
            {
                var start = Math.Min(0d, ft.OverhangLeading);
                var end = Math.Max(ft.Width, ft.Width - ft.OverhangTrailing);
                end -= start;

                if (end % 1 != 0)
                {
                    return (uint)end + 1;
                }
                else
                {
                    return (uint)end;
                }
            }

            #endregion
        }

        /// <summary>
        /// Converts between doubles and the 16-bit S7.8 layout carried in a ushort, where the raw
        /// bits read as a signed short count steps of 1/256.
        /// </summary>
        public class FixedPointConverter
        { // This class is to meet team standards for C#,. It is not a c# concept!
            #region Methods

            /// <summary>
            /// Reinterprets the bits as a signed short before scaling, so 0xFF80 reads as -128 and
            /// returns -0.5, and 0x0180 returns 1.5.
            /// </summary>
            public static double UInt16tToS7_8(ushort value)
            {
                // 1 sign bit, 7 bits for digits, and 8 bits for fraction
                return (short)value / 256.0;
            }

            /// <summary>
            /// Convert Double to a 16 bit number in the format S7.8
            /// https://en.wikipedia.org/wiki/Fixed-point_arithmetic
            /// 1 sign bit, 7 bits for digits, and 8 bits for fraction
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public static ushort S7_8ToUInt16(double value)
            {
                // Round to the nearest valid S7.8 fixed-point value
                int fixedPoint = (int)Math.Round(value * 256);

                // Clamp to valid 16-bit signed integer range
                if (fixedPoint < -32768)
                {
                    // Values below -128 saturate at the most negative code 0x8000, which reads
                    // back as -128.0.
                    fixedPoint = -32768;
                }

                // Values at or above 128 saturate at 0x7FFF, which reads back as about 127.996;
                // 200, for example, gives 51200 before clamping.
                if (fixedPoint > 32767)
                {
                    fixedPoint = 32767;
                }

                // The short cast keeps the two's complement bit pattern, so -0.5 rounds to -128
                // and is returned as 0xFF80. Math.Round uses banker's rounding by default, so an
                // exact half step such as 1/512 rounds to the even count 0.
                return (ushort)(short)fixedPoint;
            }

            /// <summary>
            /// Parses with the current culture and then applies S7_8ToUInt16, so "1.5" in a culture
            /// using '.' gives 0x0180; text that does not parse throws FormatException instead of
            /// returning a default.
            /// </summary>
            public static ushort StringS7_8ToUInt16(string value)
            {
                // double.TryParse already handles 1000's separators and decimal point correctly (for the local)
                if (double.TryParse(value, out var parsedValue))
                {
                    return S7_8ToUInt16(parsedValue);
                }
                throw new FormatException("The string is not in a correct format to convert to S7.8 fixed point.");
            }

            #endregion
        }

        #region Methods

        /// <summary>
        /// Returns the given limits unchanged unless both are 0, in which case it derives the raw
        /// range from bit length and data format and then applies Scale and Offset. Unsigned length
        /// 8 gives 0 to 255; Signed length 8 builds 127 from seven 1 bits and gives -128 to 127;
        /// OnesComplement gives -127 to 127. Floating formats use the full float or double range. A
        /// format not listed leaves both at 0, so both end up equal to Offset.
        /// </summary>
        public static void GetCanChannelMaxMinValues(CanFullSignal signal, double signalMaximum, double signalMinimum, out double maximum, out double minimum)
        {
            maximum = signalMaximum;
            minimum = signalMinimum;
            if ((signalMaximum == 0) && (signalMinimum == 0))
            {
                // If both max and min are 0, need to derive from length
                long number = 0;
                switch (signal.DataFormat)
                {
                    case DataFormat.OnesComplement:
                    case DataFormat.Signed:
                        // Signed Int
                        for (int index = 0; index < (signal.Length - 1); index++)
                        {
                            number <<= 1;
                            number |= 1;
                        }

                        maximum = number;
                        if (signal.DataFormat == DataFormat.Signed)
                        {
                            minimum = -(number + 1);
                        }
                        else
                        {
                            minimum = -maximum;
                        }

                        break;

                    case DataFormat.Unsigned:
                        // Unsigned
                        number = 0;
                        for (int index = 0; index < signal.Length; index++)
                        {
                            number <<= 1;
                            number |= 1;
                        }

                        // For a 64-bit length number is all ones, which is -1 as a long; the ulong
                        // cast reads those bits as 18446744073709551615 before the value is stored
                        // as a double.
                        maximum = (ulong)number;
                        minimum = 0;
                        break;

                    case DataFormat.FloatingPoint:
                        maximum = Single.MaxValue;
                        minimum = Single.MinValue;
                        break;

                    case DataFormat.Double:
                        maximum = Double.MaxValue;
                        minimum = Double.MinValue;
                        break;
                }

                // Scale and Offset apply only to the derived range, inside this branch. Example:
                // Signed length 8, Scale 0.5, Offset 10 gives maximum 73.5 and minimum -54.
                maximum *= signal.Scale;
                maximum += signal.Offset;
                minimum *= signal.Scale;
                minimum += signal.Offset;
                // A negative Scale inverts the range, so the two are swapped to keep minimum below
                // maximum; Scale -1 on 0 to 255 gives -255 to 0 after the swap.
                if (maximum < minimum)
                {
                    double value = minimum;
                    minimum = maximum;
                    maximum = value;
                }
            }
        }

        /// <summary>
        /// Measures each character of charactersToCheck and raises spaceWidth to the widest;
        /// because the ref widths only ever grow, values kept from an earlier call act as a floor.
        /// For a monospaced face numberWidth takes that widest width and signWidth the wider of '+'
        /// and '-'. The text is then summed with those shared widths, other characters are measured
        /// one by one, and one unit is added to the total.
        /// </summary>
        public static FormattedText GetDynamicTextSize(TypeFaceOptions typeFace, string textToDisplay, int sizeOfFont, string charactersToCheck, ref Size size, ref double numberWidth, ref double signWidth, ref double spaceWidth)
        {
            FormattedText ft = null;
            var width = 0d;
            var characterWidth = 0d;
            foreach (var c in charactersToCheck)
            {
                GetFormattedCharWidth(typeFace, sizeOfFont, c, ref width, ref ft);
                if (width > spaceWidth)
                {
                    spaceWidth = width;
                }
            }

            if (typeFace.IsMonospaced)
            {
                numberWidth = spaceWidth;
                charactersToCheck = "+-";
                width = 0;
                foreach (var c in charactersToCheck)
                {
                    GetFormattedCharWidth(typeFace, sizeOfFont, c, ref width, ref ft);
                    if (width > signWidth)
                    {
                        signWidth = width;
                    }
                }
            }

            width = 0d;
            characterWidth = 0d;
            // Spaces use spaceWidth even in a proportional face, where digits and signs fall
            // through to their own measured widths.
            foreach (var c in textToDisplay)
            {
                if (typeFace.IsMonospaced && ((c >= '0' && c <= '9') || c == ' '))
                {
                    width += numberWidth;
                }
                else if (typeFace.IsMonospaced && (c == '+' || c == '-'))
                {
                    width += signWidth;
                }
                else if (c == ' ')
                {
                    width += spaceWidth;
                }
                else
                {
                    GetFormattedCharWidth(typeFace, sizeOfFont, c, ref characterWidth, ref ft);
                    width += characterWidth;
                }
            }

            // ft is the last character FormattedText created, so Height is that character's line
            // height; with both charactersToCheck and textToDisplay empty it stays null and
            // reading Height throws.
            size.Width = width + 1;
            size.Height = ft.Height;
            return ft;
        }

        /// <summary>
        /// Formats one character with the typeface's style, weight and colour at the given size in
        /// the current UI culture, hands the FormattedText back through ft and stores its advance
        /// Width rounded up to a whole number, 6.3 becoming 7. Unlike the private
        /// GetCharacterWidth, overhangs are not counted.
        /// </summary>
        public static void GetFormattedCharWidth(TypeFaceOptions typeFace, int sizeOfFont, char c, ref double width, ref FormattedText ft)
        {
            ft = new FormattedText(
            c.ToString(),
            Thread.CurrentThread.CurrentUICulture,
            FlowDirection.LeftToRight,
            new Typeface(typeFace.Font, typeFace.IsItalic ? FontStyles.Italic : FontStyles.Normal, typeFace.IsBold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal),
            sizeOfFont,
            new SolidColorBrush(typeFace.Colour),
            1d);
            if ((ft.Width % 1) != 0)
            {
                width = (uint)ft.Width + 1;
            }
            else
            {
                width = (uint)ft.Width;
            }
        }

        /// <summary>
        /// Builds a compact key that SetFont parses back: family, '_', size, then optional mono, i
        /// and b markers, then the colour text. A bold 12-point Arial in opaque black gives
        /// Arial_12b#FF000000. A null typeface gives an empty string.
        /// </summary>
        public static string GetFontName(TypeFaceOptions typeFace)
        {
            if (typeFace == null)
            {
                return "";
            }

            StringBuilder name = new StringBuilder(typeFace.Font + "_" + typeFace.Size);
            if (typeFace.IsMonospaced)
            {
                name.Append("mono");
            }

            if (typeFace.IsItalic)
            {
                name.Append("i");
            }

            if (typeFace.IsBold)
            {
                name.Append("b");
            }

            name.Append(typeFace.Colour.ToString());

            return name.ToString();
        }

        /// <summary>
        /// Generates a FormattedText for the given font/text values, and sets the width and height to its measured size.
        /// </summary>
        /// <param name="text">The text to be formatted.</param>
        /// <param name="typeFaceOptions">The typeface for the text.</param>
        /// <param name="width">The width of the formatted text.</param>
        /// <param name="height">The height of the formatted text.</param>
        /// <param name="makeTransparent">A value indicating whether the text should be transparent.</param>
        /// <param name="sizeOfFont">An optional parameter that specifies the font size.</param>
        /// <returns>A FormattedText object with the specified font/text values.</returns>
        public static FormattedText GetFormattedText(string text, TypeFaceOptions typeFaceOptions, out double width, out double height, bool makeTransparent = false, int? sizeOfFont = null)
        {
            // sizeOfFont overrides typeFaceOptions.Size when given; makeTransparent changes only
            // the brush, so measurements stay the same while nothing visible is drawn.
            var fontStyle = typeFaceOptions.IsItalic ? FontStyles.Italic : FontStyles.Normal;
            var fontWeight = typeFaceOptions.IsBold ? FontWeights.Bold : FontWeights.Normal;
            var ft = new FormattedText(
                text,
                Thread.CurrentThread.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(typeFaceOptions.Font, fontStyle, fontWeight, FontStretches.Normal),
                sizeOfFont ?? typeFaceOptions.Size,
                makeTransparent ? Brushes.Transparent : new SolidColorBrush(typeFaceOptions.Colour),
                1d);

            // The reported width is the larger of Width and Width minus OverhangTrailing, so a
            // negative trailing overhang, ink past the advance, widens it; leading overhang is not
            // included here.
            var possibleWidth = ft.Width - ft.OverhangTrailing;
            width = possibleWidth > ft.Width ? possibleWidth : ft.Width;
            height = ft.Height;

            return ft;
        }

        /// <summary>
        /// Computes the ends of the top (p1 to p2) and bottom (p3 to p4) border lines of a
        /// picture-in-picture element, relative to its corner plus location. A line is produced
        /// only when at least borderThickness of canvas lies beyond that edge; otherwise its points
        /// stay null. Each line reaches borderThickness past the left and right sides unless that
        /// side is within borderThickness of the canvas edge. Example: thickness 4, element at
        /// (10,10) sized 100 by 50 on 640 by 480: top (-4,0) to (104,0), bottom (-4,50) to
        /// (104,50).
        /// </summary>
        public static void GetHorizontalBorder(IPictureInPicture element, Size canvasSize, int borderThickness, out Point? p1, out Point? p2, out Point? p3, out Point? p4, Point location = new Point())
        {
            p1 = null;
            p2 = null;
            p3 = null;
            p4 = null;

            if (element.Location.Y >= borderThickness)
            {
                if (element.Location.X < borderThickness)
                {
                    p1 = new Point(0 + location.X, 0 + location.Y);
                }
                else
                {
                    p1 = new Point(-borderThickness + location.X, 0 + location.Y);
                }

                if (element.Location.X + element.CameraWidth > canvasSize.Width - borderThickness)
                {
                    p2 = new Point(element.CameraWidth + location.X, 0 + location.Y);
                }
                else
                {
                    p2 = new Point(element.CameraWidth + borderThickness + location.X, 0 + location.Y);
                }
            }

            if (element.Location.Y + element.CameraHeight <= canvasSize.Height - borderThickness)
            {
                if (element.Location.X < borderThickness)
                {
                    p3 = new Point(0 + location.X, element.CameraHeight + location.Y);
                }
                else
                {
                    p3 = new Point(-borderThickness + location.X, element.CameraHeight + location.Y);
                }

                if (element.Location.X + element.CameraWidth > canvasSize.Width - borderThickness)
                {
                    p4 = new Point(element.CameraWidth + location.X, element.CameraHeight + location.Y);
                }
                else
                {
                    p4 = new Point(element.CameraWidth + borderThickness + location.X, element.CameraHeight + location.Y);
                }
            }
        }

        /// <summary>
        /// Reads pixel dimensions of the decoded image, which ignore its DPI setting.
        /// </summary>
        public static void GetImageSize(Uri uri, out double width, out double height)
        {
            var img = new BitmapImage();
            img.BeginInit();
            img.UriSource = uri;
            img.EndInit();
            width = img.PixelWidth;
            height = img.PixelHeight;
            img = null;
        }

        /// <summary>
        /// Reads the whole file into memory and decodes from that stream, returning null when the
        /// file is absent.
        /// </summary>
        public static ImageSource GetImageSource(string filename)
        {
            if (File.Exists(filename))
            {
                var ms = new MemoryStream(File.ReadAllBytes(filename));
                var img = new BitmapImage();
                img.BeginInit();
                img.StreamSource = ms;
                img.EndInit();
                return img;
            }

            return null;
        }

        /// <summary>
        /// Three outcomes: an existing file is loaded, a null or empty name gives null, and any
        /// other missing path gives the packaged placeholder image, or null when that cannot be
        /// created. File.Exists returns false for null, so a null name reaches the empty check
        /// without an exception.
        /// </summary>
        public static ImageSource GetImageSourceWithFallback(string filename)
        {
            if (File.Exists(filename))
            {
                return GetImageSource(filename);
            }

            if (string.IsNullOrEmpty(filename))
            {
                return null;
            }

            try
            {
                return BitmapFrame.Create(new Uri("pack://application:,,,../Images/Thumbnail not found.png"));
            }
            catch
            {
                return null;
            }
        }

        // The manual update check tells "up to date" from "no connection" by whether any network is up.
        public static bool CheckForInternetConnection()
        {
            // A true result means an interface is up, not that a remote server can be reached.
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// BitmapCacheOption.OnLoad makes the image fully decode at EndInit, before the using block
        /// disposes the memory stream. Any failure, from a missing file to undecodable data,
        /// returns false with both sizes left at 0.
        /// </summary>
        public static bool GetImageSize(string fileName, out double width, out double height)
        {
            width = 0;
            height = 0;
            try
            {
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(fileName)))
                {
                    var img = new BitmapImage();
                    img.BeginInit();
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = ms;
                    img.EndInit();
                    width = img.PixelWidth;
                    height = img.PixelHeight;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the series name from the signals manager name.
        /// </summary>
        /// <param name="name">The signals manager name.</param>
        /// <returns>The series name.</returns>
        public static string GetLidarBinName(string name)
        {
            // The name is read as a six-character prefix followed by a number. A numeric suffix is
            // halved with integer division, so "lidar_12" and "lidar_13" both map to "lidar_m6"; a
            // non-numeric suffix keeps its text and only gains the m, as "lidar_x" becomes
            // "lidar_mx". Names shorter than six characters throw.
            string seriesName;
            if (int.TryParse(name.Substring(6), out int lidarNumber))
            {
                // Convert from logger series (0-64) to UI series (0-31).
                lidarNumber = lidarNumber / 2;
                seriesName = $"lidar_m{lidarNumber}";
            }
            else
            {
                seriesName = name.Insert(6, "m");
            }

            return seriesName;
        }

        public static string GetObdSource(ObservableCollection<ObdSignal> signals, ObdSignal signal)
        {
            // Uses the signal's position in the collection and the second item of its Units pair;
            // the third signal with scaling text 3.6 gives "obd.channel[2].value scaling=3.6". A
            // signal not in the collection gives index -1.
            return $"obd.channel[{signals.IndexOf(signal)}].value scaling={signal.Units.Item2}";
        }

        /// <summary>
        /// Returns the comma-separated parts between an opening and a closing parenthesis only when
        /// there are exactly expectedResultLength of them; "(1,2)" with 2 gives "1" and "2", while
        /// "(1,2,3)" or "1,2" give null. Parts are not trimmed.
        /// </summary>
        public static string[] GetValuesFromParenthesis(string value, int expectedResultLength)
        {
            string[] splitString = null;
            if (value.StartsWith("(") && value.EndsWith(")"))
            {
                splitString = value.Remove(value.Length - 1).Remove(0, 1).Split(',');
                if (splitString.Length != expectedResultLength)
                {
                    splitString = null;
                }
            }

            return splitString;
        }

        /// <summary>
        /// Finds the first bin matching the signal on the given bus, or null. Other signals match
        /// on bus and CAN identifier; multiplexed signals must also match the multiplexor value and
        /// the attribute string that GetSignalAttributesAsString builds for the multiplexor signal
        /// and product.
        /// </summary>
        public static VciBin GetVciBin(int bus, CanSignal signal, List<VciBin> vciBins, ProductType product)
        {
            VciBin vciBin = null;
            if (signal.Source == CanOrBluetoothSourceType.Lidar)
            {
                // Currently there is only one LIDAR supported and in the settings file it is not surrounded in <eqn></eqn>.
                // Add the additional check to support this. We could not just return the first non-null as that way can be numerous
                // devices and the bus is not included in the case of non - extended CAN IDs.
                vciBin = vciBins.FirstOrDefault(v => v.Bus == bus && string.Equals(v.Source, signal.SignalSource));
            }
            else
            {
                // Setting bit 31 marks an extended identifier, so extended 0x100 becomes
                // 0x80000100 and no longer equals a standard 0x100 bin; after the int cast it is a
                // negative number.
                var canId = signal.Signal.IsExtended ? signal.Signal.Identifier | 0x80000000 : signal.Signal.Identifier;

                if (signal.MultiplexorType == MultiplexorType.Normal)
                {
                    vciBin = vciBins.FirstOrDefault(v => v.Identifier == (int)canId && v.Bus == bus);
                }
                else
                {
                    // Get the multiplexor signal and create a byte from it.
                    vciBin = vciBins.FirstOrDefault(v => v.Bus == bus && v.Identifier == (int)canId && string.Equals(v.MultiplexorSignalAttributes, GetSignalAttributesAsString(signal.MultiplexorSignal.Signal, product)) && v.MultiplexorValue == signal.Multiplexor.Value);
                }
            }

            return vciBin;
        }

        /// <summary>
        /// Counterpart for the left (p1 to p2) and right (p3 to p4) lines, each spanning the
        /// element's full height with no extension; a side gets a line only when borderThickness of
        /// canvas remains beyond it. In the horizontal example both sides are drawn, the right one
        /// at x 100.
        /// </summary>
        public static void GetVerticalBorder(IPictureInPicture element, Size canvasSize, int borderThickness, out Point? p1, out Point? p2, out Point? p3, out Point? p4, Point location = new Point())
        {
            p1 = null;
            p2 = null;
            p3 = null;
            p4 = null;
            if (element.Location.X >= borderThickness)
            {
                p1 = new Point(0 + location.X, 0 + location.Y);
                p2 = new Point(0 + location.X, element.CameraHeight + location.Y);
            }

            if (element.Location.X + element.CameraWidth <= canvasSize.Width - borderThickness)
            {
                p3 = new Point(element.CameraWidth + location.X, 0 + location.Y);
                p4 = new Point(element.CameraWidth + location.X, element.CameraHeight + location.Y);
            }
        }

        /// <summary>
        /// Accepts hex text starting with '#' through ColorConverter, such as "#FF102030", or four
        /// decimal bytes in parentheses as alpha, red, green, blue, such as "(255,16,32,48)".
        /// Anything else, including a byte over 255, a wrong count or a null value, returns
        /// defaultColour; exceptions are swallowed.
        /// </summary>
        public static Color LoadColour(string value, Color defaultColour)
        {
            Color fmtColour;

            try
            {
                // Check for #
                if (value.StartsWith("#"))
                {
                    fmtColour = (Color)ColorConverter.ConvertFromString(value);
                    return fmtColour;
                }

                string[] splitString = GetValuesFromParenthesis(value, 4);

                // Try to get the RGB columns
                if ((splitString != null) && byte.TryParse(splitString[0], out byte aVal) && byte.TryParse(splitString[1], out byte rVal) && byte.TryParse(splitString[2], out byte gVal) && byte.TryParse(splitString[3], out byte bVal))
                {
                    // Only fully opaque pure black is altered, (255,0,0,0) being read as
                    // (255,2,2,2); a transparent black is kept.
                    if ((aVal == 255) && (rVal == 0) && (gVal == 0) && (bVal == 0))
                    {
                        // Cannot write 0 in Dashware so change it
                        rVal = 2;
                        gVal = 2;
                        bVal = 2;
                    }

                    fmtColour = Color.FromArgb(aVal, rVal, gVal, bVal);
                    return fmtColour;
                }
            }
            catch
            {
            }

            return defaultColour;
        }

        /// <summary>
        /// Draws a framing outline over size with a 3-unit pen in one fixed opaque colour: a
        /// 20-unit L at each corner and a 20-unit tick centred on each edge, all shifted by the
        /// offsets. For a 200 by 100 size the top tick runs from x 90 to 110 and the side ticks
        /// from y 40 to 60.
        /// </summary>
        public static void RenderAutoTrack(DrawingContext drawingContext, Size size, int offsetX = 0, int offsetY = 0)
        {
            System.Windows.Media.Pen pen = new System.Windows.Media.Pen(new SolidColorBrush(new System.Windows.Media.Color { A = 255, B = 0xB0, G = 0x72, R = 0x36 }), 3);
            drawingContext.DrawLine(pen, new Point(0 + offsetX, 0 + offsetY), new Point(0 + offsetX, 20 + offsetY));
            drawingContext.DrawLine(pen, new Point(0 + offsetX, 0 + offsetY), new Point(20 + offsetX, 0 + offsetY));
            drawingContext.DrawLine(pen, new Point(size.Width - 20 + offsetX, 0 + offsetY), new Point(size.Width + offsetX, 0 + offsetY));
            drawingContext.DrawLine(pen, new Point(size.Width + offsetX, 0 + offsetY), new Point(size.Width + offsetX, 20 + offsetY));
            drawingContext.DrawLine(pen, new Point(0 + offsetX, size.Height - 20 + offsetY), new Point(0 + offsetX, size.Height + offsetY));
            drawingContext.DrawLine(pen, new Point(0 + offsetX, size.Height + offsetY), new Point(20 + offsetX, size.Height + offsetY));
            drawingContext.DrawLine(pen, new Point(size.Width - 20 + offsetX, size.Height + offsetY), new Point(size.Width + offsetX, size.Height + offsetY));
            drawingContext.DrawLine(pen, new Point(size.Width + offsetX, size.Height - 20 + offsetY), new Point(size.Width + offsetX, size.Height + offsetY));
            drawingContext.DrawLine(pen, new Point((size.Width / 2) - 10 + offsetX, 0 + offsetY), new Point((size.Width / 2) + 10 + offsetX, 0 + offsetY));
            drawingContext.DrawLine(pen, new Point((size.Width / 2) - 10 + offsetX, size.Height + offsetY), new Point((size.Width / 2) + 10 + offsetX, size.Height + offsetY));
            drawingContext.DrawLine(pen, new Point(size.Width + offsetX, (size.Height / 2) - 10 + offsetY), new Point(size.Width + offsetX, (size.Height / 2) + 10 + offsetY));
            drawingContext.DrawLine(pen, new Point(0 + offsetX, (size.Height / 2) - 10 + offsetY), new Point(0 + offsetX, (size.Height / 2) + 10 + offsetY));
            pen = null;
        }

        /// <summary>
        /// Parses a key in the GetFontName layout back into typeFaceOptions: family before the
        /// first '_', size from the run of digits after it, then the optional mono, i and b markers
        /// in that order, and the rest to LoadColour with black as default.
        /// "Arial_12monob#FF000000" sets Arial, 12, bold, not italic, black. The mono marker is
        /// consumed without setting any property.
        /// </summary>
        public static void SetFont(string fontName, TypeFaceOptions typeFaceOptions)
        {
            // This split runs outside the try, so a name without '_' throws to the caller.
            var family = fontName.Substring(0, fontName.IndexOf('_'));
            fontName = fontName.Remove(0, family.Length + 1);

            try
            {
                FontFamily fontFamily = new FontFamily(family);
                family = string.Empty;
                // Digits are taken one at a time; once the text runs out Substring throws, which
                // the catch swallows, so a key with nothing after the size changes nothing.
                while (int.TryParse(fontName.Substring(0, 1), out int value))
                {
                    family += fontName[0];
                    fontName = fontName.Remove(0, 1);
                }

                double fontSize = int.Parse(family);
                if (fontName.StartsWith("mono"))
                {
                    // Use as Fixed width (text version uses [ and ] but player uses mono in power)
                    fontName = fontName.Remove(0, 4);
                }

                bool isItalic = false;
                if (fontName.StartsWith("i"))
                {
                    isItalic = true;
                    fontName = fontName.Remove(0, 1);
                }
                else
                {
                    isItalic = false;
                }

                bool isBold = false;
                if (fontName.StartsWith("b"))
                {
                    isBold = true;
                    fontName = fontName.Remove(0, 1);
                }
                else
                {
                    isBold = false;
                }

                Color colour = LoadColour(
                    fontName,
                    Colors.Black);
                // All properties are assigned together at the end, so any earlier failure leaves
                // typeFaceOptions as it was.
                typeFaceOptions.Colour = colour;
                typeFaceOptions.Font = fontFamily;
                typeFaceOptions.Size = (int)fontSize;
                typeFaceOptions.IsBold = isBold;
                typeFaceOptions.IsItalic = isItalic;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps an acceleration unit to its factor text; a unit not listed uses the m/s² factor
        /// 1.0.
        /// </summary>
        public static string GetAccelScaling(AccelerationUnit accelUnit)
        {
            switch (accelUnit)
            {
                case AccelerationUnit.G:
                    return Helper.GScaling;
                case AccelerationUnit.MetersSecondSecond:
                    return Helper.MetresPerSecondSquaredScaling;
                case AccelerationUnit.FeetSecondSecond:
                    return Helper.FeetPerSecondSquaredScaling;
                default:
                    return Helper.MetresPerSecondSquaredScaling;
            }
        }

        /// <summary>
        /// Feet uses FeetPerSecondScaling, whose value equals FeetScaling. When resultScale is not
        /// 1 the factor is parsed and formatted with the invariant culture after dividing by
        /// resultScale; Km with resultScale 1000 gives 0.001 / 1000, returned as "1E-06".
        /// </summary>
        public static string GetDistanceScaling(DistanceUnit distanceUnit, double resultScale = 1)
        {
            string distanceScaling = "";
            switch (distanceUnit)
            {
                case DistanceUnit.Feet:
                    distanceScaling = Helper.FeetPerSecondScaling;
                    break;

                case DistanceUnit.Km:
                    distanceScaling = Helper.KmScaling;
                    break;

                case DistanceUnit.Miles:
                    distanceScaling = Helper.MilesScaling;
                    break;

                case DistanceUnit.NauticalMiles:
                    distanceScaling = Helper.NauticalMilesScaling;
                    break;
                default:
                    distanceScaling = MetresScaling;
                    break;
            }

            // This scale factor caters for where a channel of one unit type is computed into another.
            // The accumulation is done in its native unit and later scaled as after accumulation
            if (resultScale != 1)
            {
                double result = double.Parse(distanceScaling, CultureInfo.InvariantCulture);
                result /= resultScale;
                distanceScaling = result.ToString(CultureInfo.InvariantCulture);
            }

            return distanceScaling;
        }

        /// <summary>
        /// Builds the text key for a signal's encoding, the one GetVciBin compares with a bin's
        /// multiplexor attributes. A signal with encrypted data returns that data as Base64.
        /// Otherwise the key is hex flags, length, adjusted start bit, scale, offset, minimum and
        /// maximum, comma separated, with numbers formatted in the current culture.
        /// </summary>
        internal static string GetSignalAttributesAsString(CanFdFullSignal signal, ProductType product)
        {
            if (signal.EncryptedData?.Length > 0)
            {
                return Convert.ToBase64String(signal.EncryptedData);
            }

            int dataFormatInt = 0;

            // Flag bits: 0x01 floating point, 0x02 double, 0x20 ones' complement, 0x40 signed,
            // none for unsigned; 0x04 is added for IsEncrypted and 0x80 for Intel order, so a
            // signed Intel signal gives "0xc0".
            switch (signal.DataFormat)
            {
                case DataFormat.FloatingPoint:
                    dataFormatInt |= 0x01;
                    break;

                case DataFormat.Double:
                    dataFormatInt |= 0x02;
                    break;

                case DataFormat.OnesComplement:
                    dataFormatInt |= 0x20;
                    break;

                case DataFormat.Signed:
                    dataFormatInt |= 0x40;
                    break;
            }

            if (signal.IsEncrypted)
            {
                dataFormatInt |= 0x04;
            }
            var startBit = (short)signal.StartBit;
            if (signal.ByteOrder == ByteOrder.Intel)
            {
                dataFormatInt |= 0x80;
            }
            else
            {
                // Network byte ordering
                if (product == ProductType.HD1)
                {
                    // For HD1 the Motorola start bit is mirrored by byte within a frame of
                    // DataLengthCode bytes; with 8 bytes, start bit 7 gives offset 7 * 16 - 56 =
                    // 56 and becomes 63, and start bit 15 becomes 55.
                    short offset = (short)(((long)((signal.DataLengthCode * 8u) - 1u) - startBit) / 8);
                    offset *= 16;
                    offset -= (short)((signal.DataLengthCode * 8u) - 8u);
                    startBit += offset;
                }
                else
                {
                    // New player format needs start bit shifting here as this masks the messages
                    int sb = startBit;
                    // Mirrors as if the frame were always 8 bytes: 56 minus 16 per byte index,
                    // plus the start bit, so 7 gives 63 and 15 gives 55, matching HD1 for 8-byte
                    // frames. The result is cut to a byte.
                    sb = 56 - ((sb / 8) * 16);
                    sb += startBit;
                    startBit = (byte)sb;
                }
            }

            // A stored range of 0 to 0 is replaced here by the range derived from length and
            // format, so the key holds the derived range instead.
            GetCanChannelMaxMinValues(signal, signal.Maximum, signal.Minimum, out double maximum, out double minimum);

            return $"0x{dataFormatInt.ToString("x2")},{signal.Length},{startBit},{signal.Scale},{signal.Offset},{minimum},{maximum}";
        }

        /// <summary>
        /// Maps a speed unit to its factor text; metres per second and any unit not listed use 1.0.
        /// </summary>
        public static string GetSpeedScaling(SpeedUnit speedUnit)
        {
            switch (speedUnit)
            {
                case SpeedUnit.FeetPerSecond:
                    return Helper.FeetPerSecondScaling;
                case SpeedUnit.Kmh:
                    return Helper.KmhScaling;
                case SpeedUnit.Knots:
                    return Helper.KnotsScaling;
                case SpeedUnit.Mph:
                    return Helper.MphScaling;
                default:
                    return Helper.MetresPerSecondScaling;
            }
        }

        /// <summary>
        /// Gets an equation using the MathsEngine style.
        /// </summary>
        /// <param name="source">The equation in the MathsEngine style.</param>
        /// <returns>The equation in the Maths processor style.</returns>
        public static string GetMathsEquation(string source)
        {
            // Turns "eqn{expression;...}" into processor form: spaces go, the first four
            // characters and everything from the first ';' are dropped, function names get
            // MathFunction casing, and operator forms become calls. Example: "eqn{ (a ** 2) + (b
            // #+ c);...}" becomes "Pow(a,2)+Max(b,c)".
            source = source.Replace(" ", "");
            source = source.Remove(0, 4); // eqn{
            source = source.Remove(source.IndexOf(';'));

            // Make sure Function names code is of the correct case
            foreach (MathFunction name in Enum.GetValues(typeof(MathFunction)).Cast<MathFunction>())
            {
                // Only all-lower and all-upper spellings are corrected; other mixed case is left
                // as written.
                source = FunctionNameCaseCorrection(source, $"{name}(");
            }

            // Min and Max are rewritten before Round because "#" is contained in "#-" and "#+",
            // and Round would otherwise capture them.
            source = ReplaceMathsFunction(source, "Pow", "**");
            source = ReplaceMathsFunction(source, "Min", "#-");
            source = ReplaceMathsFunction(source, "Max", "#+");
            source = ReplaceMathsFunction(source, "Round", "#");
            source = source.Replace("ceil(", "Ceiling(");
            source = source.Replace("modfi(", "Integer(");
            source = source.Replace("log(", "Log10(");
            source = source.Replace("H(", "Heaviside(");
            source = source.Replace("fAbs(", "Abs(");
            return source;

            // For a name Foo, both "foo(" and "FOO(" become "Foo("; the '(' keeps a name from
            // matching inside a longer identifier that is not followed by a bracket.
            string FunctionNameCaseCorrection(string equation, string function)
            {
                equation = equation.Replace(function.ToLower(), function);
                equation = equation.Replace(function.ToUpper(), function);
                return equation;
            }
        }

        /// <summary>
        /// Parses the data source elements out of an eqn{...} expression.
        /// </summary>
        /// <param name="source">The full eqn string value from a channel tag.</param>
        /// <returns>A list of parsed expression elements representing the data sources used in the equation.</returns>
        public static IList<ExpressionElement> ParseMathsDataSources(string source)
        {
            // Returns the data source elements listed after the first ';' inside "eqn{...}", or an
            // empty list when the text is empty, not wrapped that way, or has no ';'. Example:
            // "eqn{a+b;ds:std_Speed{x};ds:avg_add_Rpm{y}}" gives a standard CAN element named
            // Speed and an additional CAN element named Rpm in Average mode.
            var result = new List<ExpressionElement>();

            if (string.IsNullOrEmpty(source))
            {
                return result;
            }

            source = source.Replace(" ", "");

            // Extract the inner content: eqn{...}
            if (!source.StartsWith("eqn{") || !source.EndsWith("}"))
            {
                return result;
            }

            var inner = source.Substring(4, source.Length - 5);
            var semiIndex = inner.IndexOf(';');
            if (semiIndex < 0)
            {
                return result;
            }

            var dataPart = inner.Substring(semiIndex + 1);

            // Split on ';' but respect braces for nested expressions
            var depth = 0;
            var start = 0;
            // The loop runs one step past the end so the last token, which has no trailing ';', is
            // still emitted. Braces raise and lower depth so a ';' inside an annotation does not
            // split a token.
            for (var i = 0; i <= dataPart.Length; i++)
            {
                var atEnd = i == dataPart.Length;
                if (!atEnd)
                {
                    var c = dataPart[i];
                    if (c == '{')
                    {
                        depth++;
                        continue;
                    }

                    if (c == '}')
                    {
                        depth--;
                        continue;
                    }

                    if (c != ';' || depth != 0)
                    {
                        continue;
                    }
                }

                var token = dataPart.Substring(start, i - start);
                start = i + 1;

                // Tokens without the ds: prefix add no element.
                if (!token.StartsWith("ds:"))
                {
                    continue;
                }

                // Strip the ds: prefix and the {annotation} suffix
                var braceIdx = token.IndexOf('{');
                // braceIdx of -1, no annotation, or 3, an empty name, skips the token, so a data
                // source must carry an annotation to be read.
                if (braceIdx <= 3)
                {
                    continue;
                }

                var typedToken = token.Substring(3, braceIdx - 3);
                var elem = BuildExpressionElementFromToken(typedToken);
                if (elem != null)
                {
                    result.Add(elem);
                }
            }

            return result;
        }

        // Mode prefixes used in the CAN lite op field
        private static readonly List<KeyValuePair<string, ElementMode>> modePrefixes = new()
        {
            new("atstart_", ElementMode.AtStart),
            new("atend_", ElementMode.AtEnd),
            new("stddev_", ElementMode.StdDeviation),
            new("accum_", ElementMode.Accumulative),
            new("intgr_", ElementMode.Integrated),
            new("delta_", ElementMode.Delta),
            new("prev_", ElementMode.Previous),
            new("roc_", ElementMode.ChangeRate),
            new("avg_", ElementMode.Average),
            new("max_", ElementMode.Maximum),
            new("min_", ElementMode.Minimum),
        };

        /// <summary>
        /// Builds an <see cref="ExpressionElement"/> from a prefixed token string.
        /// Handles CAN bus tokens (prefixed std_, add_, or col_), optionally preceded by a mode prefix.
        /// </summary>
        /// <param name="token">The token without the ds: prefix.</param>
        /// <returns>A configured expression element, or null if the token cannot be parsed.</returns>
        private static ExpressionElement BuildExpressionElementFromToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            var mode = ElementMode.Instant;
            // At most one mode prefix is removed, the first match in list order; "avg_std_x" gives
            // Average mode and "std_x", while a token without a mode prefix stays Instant.
            foreach (var modePrefix in modePrefixes)
            {
                if (!token.StartsWith(modePrefix.Key))
                {
                    continue;
                }

                mode = modePrefix.Value;
                token = token.Substring(modePrefix.Key.Length);
                break;
            }

            ExpressionElementType elementType;
            if (token.StartsWith("std_"))
            {
                elementType = ExpressionElementType.CanSignalStandard;
                token = token.Substring("std_".Length);
            }
            else if (token.StartsWith("add_"))
            {
                elementType = ExpressionElementType.CanSignalAdditional;
                token = token.Substring("add_".Length);
            }
            else if (token.StartsWith("col_"))
            {
                elementType = ExpressionElementType.CanSignalColumn;
                token = token.Substring("col_".Length);
            }
            else
            {
                return null;
            }

            // For CAN tokens, the full token after stripping the prefix is both the channel identifier and the signal name.
            var element = new ExpressionElement(token, token, string.Empty, elementType);
            // Mode is assigned only for a matched prefix, so an Instant token keeps whatever mode
            // the constructor set.
            if (mode != ElementMode.Instant)
            {
                element.Mode = mode;
            }

            return element;
        }

        /// <summary>
        /// Replaces calls to mathematical functions between Vbox and Maths engine.
        /// </summary>
        /// <param name="expression">The expression to have its format modified.</param>
        /// <param name="functionName">The function name to put back in front of the bracket.</param>
        /// <param name="operatorText">The operator that stands for the function between its operands.</param>
        /// <returns>The expression in maths engine format.</returns>
        private static string ReplaceMathsFunction(string expression, string functionName, string operatorText)
        {
            // Rewrites "(x op y)" as "Function(x,y)", one occurrence at a time from the last,
            // until none remain. For each it walks left counting ')' against '(' to find the
            // bracket that opens the operand group, inserts the function name there, then replaces
            // the operator with a comma. Example: "(a**b)" gives "Pow(a**b)" and then "Pow(a,b)".
            // The operator must sit inside an enclosing pair of parentheses.
            while (expression.Contains(operatorText))
            {
                int opLocation = expression.LastIndexOf(operatorText);
                int openBrackets = 1; // Work backwards for opening bracket
                int closeBrackets = 1; // Work forwards for closing bracket
                int firstOpenBracketPos = opLocation;
                int lastCloseBracketPos = opLocation;

                while (firstOpenBracketPos-- >= 0)
                {
                    if (expression[firstOpenBracketPos] == ')') // Increase
                    {
                        openBrackets++;
                    }
                    else if (expression[firstOpenBracketPos] == '(' && (--openBrackets == 0)) // Decrease
                    {
                        break;
                    }
                }

                while (lastCloseBracketPos++ < expression.Length)
                {
                    if (expression[lastCloseBracketPos] == '(') // Increase
                    {
                        closeBrackets++;
                    }
                    else if (expression[lastCloseBracketPos] == ')' && (--closeBrackets == 0)) // Decrease
                    {
                        break;
                    }
                }

                expression = expression.Insert(firstOpenBracketPos, functionName);
                // The operator is found again because inserting the name moved it right by the
                // name's length.
                opLocation = expression.LastIndexOf(operatorText);
                expression = expression.Remove(opLocation, operatorText.Length).Insert(opLocation, ",");
            }

            return expression;
        }

        #endregion

        #region Parsing

        /// <summary>
        /// Drops the first and last characters without checking them, so "(3.5,4)" and "[3.5,4]"
        /// both give (3.5,4); parts parse in the current culture. A wrong part count or unparseable
        /// number gives the defaults, but text shorter than two characters throws.
        /// </summary>
        public static System.Windows.Point ParsePoint(string value, double defaultX, double defaultY)
        {
            var splitString = value.Remove(value.Length - 1).Remove(0, 1).Split(',');
            if (splitString.Length == 2 && double.TryParse(splitString[0], out var x) && double.TryParse(splitString[1], out var y))
            {
                return new System.Windows.Point(x, y);
            }
            else
            {
                return new System.Windows.Point(defaultX, defaultY);
            }
        }

        /// <summary>
        /// Integer variant of the same parsing: "(3.5,4)" fails int parsing and returns the
        /// defaults.
        /// </summary>
        public static System.Windows.Point ParsePoint(string value, int defaultX, int defaultY)
        {
            string[] splitString = value.Remove(value.Length - 1).Remove(0, 1).Split(',');
            if (splitString.Length == 2 && int.TryParse(splitString[0], out int x) && int.TryParse(splitString[1], out int y))
            {
                return new System.Windows.Point(x, y);
            }
            else
            {
                return new System.Windows.Point(defaultX, defaultY);
            }
        }

        /// <summary>
        /// Requires the parenthesised two-integer form; anything else gives null rather than a
        /// default size.
        /// </summary>
        public static System.Windows.Size? ParseSize(string data)
        {
            string[] splitString = Helper.GetValuesFromParenthesis(data, 2);
            if ((splitString != null) && int.TryParse(splitString[0], out int x) && int.TryParse(splitString[1], out int y))
            {
                return new System.Windows.Size(x, y);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same parsing as ParseSize but falls back to (0,0), so a malformed location cannot be
        /// told apart from a real origin.
        /// </summary>
        public static System.Windows.Point ParseLocation(string data)
        {
            string[] splitString = GetValuesFromParenthesis(data, 2);
            if ((splitString != null) && int.TryParse(splitString[0], out int x) && int.TryParse(splitString[1], out int y))
            {
                return new System.Windows.Point(x, y);
            }
            else
            {
                return new System.Windows.Point(0, 0);
            }
        }

        #endregion
    }
}
