/*
 * Builds the scene configuration XML for HD1 and HD2 products and packs it into an encrypted scene
 * file. CreateSceneXml opens a writer, writes the RLCFG root with its version attributes, and
 * leaves the unit config, graphics and scene elements open. The caller then writes element XML
 * with the Save helpers, such as multibar, colour block and data logger, and must finish with
 * CloseSceneXmlTags. The Save helpers also build the data source strings that elements and maths
 * channels point at, including rewriting a maths expression into the unit's operator syntax.
 * PackageSceneFile tars the temp folder and encrypts the tar into the output file, choosing the
 * key type from the product and the file extension.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Racelogic.Compression;
using Racelogic.Core;
using Racelogic.DataSource;
using Racelogic.WPF.Controls;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static readonly Version FileFormat = new Version(2, 0);
        /// <summary>
        /// Format versions that FileVersion returns for the RLCFG "version" attribute: 1.5 for HD1
        /// and 1.4 for every other product.
        /// </summary>
        private static readonly Version HD2FileVersion = new Version(1, 4);
        private static readonly Version HD1FileVersion = new Version(1, 5);
        public static readonly Version Version;
        /// <summary>
        /// The two element extensions have the same text, so an element file's extension never
        /// tells HD1 from HD2. Only the scene extensions differ, which is what
        /// GetProductTypeFromSceneName and ResolveEncryptionType test.
        /// </summary>
        private const string Hd2SceneFileExtension = ".VVHSN";
        private const string Hd2ElementFileExtension = ".EL2";
        private const string Hd1SceneFileExtension = ".HD1SN";
        private const string Hd1ElementFileExtension = ".EL2";

        static FileRoutines()
        {
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
            string fileVersion = attributes.Length == 0 ? "0.0.0" : ((AssemblyFileVersionAttribute)attributes[0]).Version;
            if (fileVersion.Contains("*"))
            {
                fileVersion = fileVersion.Replace('*', '0');
            }
            Version assemblyVersion = new Version(fileVersion);
            Version = new Version(assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build);
        }

        #region "General"

        /// <summary>
        /// String search function allowing for the string to ignore case.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="value"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        public static List<int> AllIndexesOf(this string str, string value, bool ignoreCase = false)
        {
            // An empty value would match at every position without the index ever advancing, so it
            // is rejected before the search starts.
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentException("the string to find may not be empty", "value");
            }
            List<int> indexes = new List<int>();
            int index = 0;

            while (true)
            {
                // With ignoreCase the comparison is ordinal and case-insensitive, so "POW(" is
                // found where "Pow(" is searched for. ReplaceFunction depends on this to normalise
                // the casing of function names.
                index = ignoreCase ? str.IndexOf(value, index, StringComparison.OrdinalIgnoreCase) : str.IndexOf(value, index);
                if (index == -1)
                {
                    return indexes;
                }
                indexes.Add(index);
                // The next search starts just past the whole match, so matches never overlap:
                // searching "aaaa" for "aa" gives 0 and 2, not 0, 1 and 2. When nothing matches,
                // the list comes back empty.
                index += value.Length;
            }
        }

        #endregion
        #region "Version"

        /// <summary>
        /// Retrieves the file version for the product.
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static Version FileVersion(ProductType product)
        {
            // Any product other than HD1, None included, falls through to the HD2 value.
            // SceneFileExtension and ElementFileExtension follow the same rule.
            switch (product)
            {
                case ProductType.HD1:
                    return HD1FileVersion;
                default:
                    return HD2FileVersion;
            }
        }

        /// <summary>
        /// Returns the file extension used to save scene files.
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static string SceneFileExtension(ProductType product)
        {
            switch (product)
            {
                case ProductType.HD1:
                    return Hd1SceneFileExtension;
                default:
                    return Hd2SceneFileExtension;
            }
        }

        /// <summary>
        /// Returns the file extension used to save element files.
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static string ElementFileExtension(ProductType product)
        {
            switch (product)
            {
                case ProductType.HD1:
                    return Hd1ElementFileExtension;
                default:
                    return Hd2ElementFileExtension;
            }
        }

        /// <summary>
        /// Determines the product type a scene file can be loaded into.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static ProductType GetProductTypeFromSceneName(string scene)
        {
            // Only the last extension is compared, and case is ignored. "lap.vvhsn" gives HD2 and
            // "lap.HD1SN.bak" gives None. An element file ending in .EL2 also gives None, because
            // it is not a scene.
            if (String.Equals(Path.GetExtension(scene), Hd1SceneFileExtension, StringComparison.OrdinalIgnoreCase))
            {
                return ProductType.HD1;
            }

            return String.Equals(Path.GetExtension(scene), Hd2SceneFileExtension, StringComparison.OrdinalIgnoreCase)
                ? ProductType.HD2
                : ProductType.None;
        }

        #endregion

        #region "SaveFileXMLRoutines"

        #region "Attributes"

        public static partial class Save
        {
            public const int DefaultCarouselChangeTimeSeconds = 5;
            public const int TrackPercentageOffset = 5;

            /// <summary>
            /// Source is OBD.channel[index], where index is the channel index within the config file.
            /// </summary>
            /// <param name="signals"></param>
            /// <param name="signal"></param>
            /// <returns></returns>
            public static string GetObdSource(List<ObdSignal> signals, ObdSignal signal)
            {
                // The channel index is the signal's position in the supplied list, so the list
                // must be the same ordered list written to the config; a signal not in the list
                // gives index -1.
                // The scale is written with the invariant culture, as the loader reads it back.
                return $"obd.channel[{signals.IndexOf(signal)}].value scaling={signal.Units.Item2.ToString(CultureInfo.InvariantCulture)}";
            }

            /// <summary>
            /// Determines the source for different heart rate monitor parameters.
            /// </summary>
            /// <param name="heartRateMonitorParameter"></param>
            /// <returns></returns>
            public static string GetHeartRateMonitorSource(HeartRateMonitorParameterSourceType heartRateMonitorParameter)
            {
                // Only the first heart rate device, index 0, is ever addressed. An unhandled
                // parameter shows a message box and returns an empty source string, so the caller
                // gets a string rather than an exception.
                switch (heartRateMonitorParameter)
                {
                    case HeartRateMonitorParameterSourceType.BeatsPerMinute:
                        return "hrm.device[0].rate";
                    case HeartRateMonitorParameterSourceType.EnergyUsedJoules:
                        return "hrm.device[0].energy";
                    case HeartRateMonitorParameterSourceType.Flags:
                        return "hrm.device[0].flags";
                    default:
                        MessageBox.Show("GetHeartRateMonitorSource - parameter not handled.");
                        return "";
                }
            }
            /// <summary>
            /// Resolves an "add_" maths element by its InsertText. It searches CAN channel 1 first
            /// and, for HD1 only, CAN channel 2 when channel 1 had no match. The local GetChannel
            /// sets found on a match, and that flag is what skips the second lookup. If neither
            /// channel matches, the result is the empty string from the last lookup made.
            /// </summary>
            private static string GetMathsAdditionalChannelDataSourceString(ISceneSettings sceneSettings, IMathsChannel mathsChannel, ExpressionElement item, List<VciBin> vciBins, ProductType product)
            {
                string result = "";
                bool found = false;

                //CAN Channel 1
                result = GetChannel(0, sceneSettings.CanSettings);

                //CAN Channel 2
                if (!found && product == ProductType.HD1)
                {
                    result = GetChannel(1, sceneSettings.CanSettings2);
                }

                return result;

                // A logging CAN channel addresses signals by sample-rate group (one group, 0) and
                // position; otherwise the name is searched across all VCI bins. An empty string is
                // returned when no name matches.
                string GetChannel(int channelId, CanSettings settings)
                {
                    if (settings.IsLogging)
                    {
                        for (int j = 0; j < settings.Signals.Count; j++)
                        {
                            if (item.InsertText == settings.Signals[j].Name)
                            {
                                found = true;
                                return $"can.channel[{channelId}].signal[0,{j}]";
                            }
                        }
                    }
                    else
                    {
                        foreach (var vciBin in vciBins)
                        {
                            foreach (var signal in vciBin.Signals)
                            {
                                if (item.InsertText == signal.Name)
                                {
                                    int binIndex = vciBin.Signals.IndexOf(signal);
                                    int currentIndex = 0;
                                    // The loop stops at the matched bin, so only the signal counts
                                    // of the bins before it are added up.
                                    foreach (var bin in vciBins)
                                    {
                                        if (bin == vciBin)
                                        {
                                            break;
                                        }
                                        currentIndex += bin.Signals.Count;
                                    }
                                    // The signal's flat index is the number of signals in earlier
                                    // bins plus its position in its own bin. Adding 1000 and
                                    // splitting the digits gives a group number and a zero-padded
                                    // index: flat index 5 becomes 1005, which is written as
                                    // "can.signal[1,005]".
                                    int channel = 1000 + (currentIndex + binIndex);
                                    return $"can.signal[{channel / 1000}," + channel.ToString().Substring(1) + "]";
                                }
                            }
                        }
                    }
                    return "";
                }
            }

            /// <summary>
            /// Converts the maths channel expression into the required scene xml format.
            /// </summary>
            /// <param name="sceneSettings"></param>
            /// <param name="mathsChannel"></param>
            /// <returns></returns>
            public static string GetMathsChannnelSource(ISceneSettings sceneSettings, IMathsChannel mathsChannel, List<VciBin> vciBins, ProductType product)
            {
                // Spaces are removed first so that function names, commas and parentheses sit next
                // to each other for ReplaceFunction's exact text matching. The four
                // ReplaceFunction calls turn function calls into infix operators, so "Pow(a,2)"
                // becomes "(a**2)" and "Max(a,b)" becomes "(a#+b)". The later Replace calls only
                // rename functions, and unlike ReplaceFunction they match case exactly.
                string expression = mathsChannel.EnglishFormattedExpression.Replace(" ", "");
                expression = ReplaceFunction(expression, "Pow", "**");
                expression = ReplaceFunction(expression, "Min", "#-");
                expression = ReplaceFunction(expression, "Max", "#+");
                expression = ReplaceFunction(expression, "Round", "#");
                expression = expression.Replace("Ceiling(", "ceil(");
                expression = expression.Replace("Integer(", "modfi(");
                expression = expression.Replace("Log10(", "log(");
                expression = expression.Replace("Heaviside(", "H(");
                expression = expression.Replace("Abs(", "fabs(");
                // The finished string has the form maths.eqn{expression;source1;source2
                // const:...}. Element sources are separated by ';' and are followed by any
                // constants, each with a leading space. With no elements used, the ';' after the
                // expression is followed directly by the constants or the closing brace.
                StringBuilder mathsString = new StringBuilder("maths.eqn{");
                mathsString.Append(expression);
                mathsString.Append(";");
                if (mathsChannel.ElementsUsed != null && mathsChannel.ElementsUsed.Count > 0)
                {
                    int i = 0;
                    foreach (var item in mathsChannel.ElementsUsed)
                    {
                        // The i++ > 0 test puts a separator before every element except the first.
                        // An element with neither the "std_" nor the "add_" prefix still adds an
                        // empty entry between separators.
                        if (i++ > 0)
                        {
                            mathsString.Append(";");
                        }
                        mathsString.Append(GetMathsDataSourceString(sceneSettings, mathsChannel, item, vciBins, product));
                    }
                }
                // A constant is appended only if its name appears as a whole word in the rewritten
                // expression, ignoring case. So "pi" also brings in PI, but "PIN" does not.
                mathsString.Append(GetMathsConstantString(expression, "G", 9.80665));
                mathsString.Append(GetMathsConstantString(expression, "PI", 3.14159265359));
                mathsString.Append("}");
                return mathsString.ToString();
            }

            /// <summary>
            /// If the supplied constant is used in the expression, return the formatted constant definition, otherwise
            /// return an empty string.
            /// </summary>
            /// <param name="expression"></param>
            /// <param name="constant"></param>
            /// <param name="value"></param>
            /// <returns></returns>
            private static string GetMathsConstantString(string expression, string constant, double value)
            {
                string mathsConstant = "";
                if (Regex.Match(expression, @"\b" + constant + @"\b", RegexOptions.IgnoreCase).Success)
                {
                    // The doubled braces write literal braces; G gives " const:G{9.80665}". The
                    // value is formatted with the invariant culture.
                    mathsConstant = $" const:{constant}{{{value.ToString(CultureInfo.InvariantCulture)}}}";
                }
                return mathsConstant;
            }

            /// <summary>
            /// Returns the data source string for the different maths channel data sources.
            /// </summary>
            /// <param name="sceneSettings"></param>
            /// <param name="mathsChannel"></param>
            /// <param name="item"></param>
            /// <returns></returns>
            private static string GetMathsDataSourceString(ISceneSettings sceneSettings, IMathsChannel mathsChannel, ExpressionElement item, List<VciBin> vciBins, ProductType product)
            {
                string dataSource = "";
                // The prefix tests are case-sensitive. "std_" leads to the GNSS lookup, "add_" to
                // the CAN lookup, and any other prefix leaves dataSource empty.
                if (item.InsertText.StartsWith("std_"))
                {
                    dataSource = GetMathsStandardChannelDataSourceString(mathsChannel, item);
                }
                else if (item.InsertText.StartsWith("add_"))
                {
                    dataSource = GetMathsAdditionalChannelDataSourceString(sceneSettings, mathsChannel, item, vciBins, product);
                }
                return dataSource;
            }

            /// <summary>
            /// Returns the relevant data source string for the inserted element / expression.
            /// </summary>
            /// <param name="mathsChannel"></param>
            /// <param name="item"></param>
            /// <returns></returns>
            private static string GetMathsStandardChannelDataSourceString(IMathsChannel mathsChannel, ExpressionElement item)
            {
                string source = "";
                // The "std_" prefix is removed and the rest selects the GNSS source; for example,
                // "std_Speed" leaves "Speed". Every case passes all three unit settings, and
                // GetVBoxSource uses only the one that fits the quantity.
                switch (item.InsertText.Remove(0, "std_".Length))
                {
                    case "Heading":
                        source = GetVBoxSource(GpsParameterSourceType.Heading, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        break;
                    case "Height":
                        source = GetVBoxSource(GpsParameterSourceType.Height, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        break;
                    case "Lateral_acceleration":
                        source = GetVBoxSource(GpsParameterSourceType.LateralAcceleration, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        break;
                    case "Latitude":
                        source = GetVBoxSource(GpsParameterSourceType.Latitude, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        break;
                    case "Longitude":
                        source = GetVBoxSource(GpsParameterSourceType.Longitude, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        break;
                    case "Longitudinal_acceleration":
                        source = GetVBoxSource(GpsParameterSourceType.LongitudinalAcceleration, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        break;
                    case "Satellites":
                        source = GetVBoxSource(GpsParameterSourceType.Satellites, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        break;
                    case "Speed":
                        source = GetVBoxSource(GpsParameterSourceType.Speed, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        break;
                    case "UTC_time":
                        source = GetVBoxSource(GpsParameterSourceType.UtcTime, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        break;
                    case "Vertical_velocity":
                        source = GetVBoxSource(GpsParameterSourceType.VerticalSpeed, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        break;
                    default:
                        // The two distance channels are matched by their localised display name on
                        // ChannelName, not by InsertText. Anything still unmatched throws
                        // NotImplementedException, so saving a maths channel with an unsupported
                        // GNSS input fails instead of writing an empty source.
                        if (String.Equals(item.ChannelName, GpsParameterSourceType.DistanceSincePowerup.LocalisedString(false)))
                        {
                            source = GetVBoxSource(GpsParameterSourceType.DistanceSincePowerup, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        }
                        else if (String.Equals(item.ChannelName, GpsParameterSourceType.DistanceSinceStationary.LocalisedString(false)))
                        {
                            source = GetVBoxSource(GpsParameterSourceType.DistanceSinceStationary, mathsChannel.AccelerationUnits, mathsChannel.DistanceUnits, mathsChannel.SpeedUnits);
                        }
                        else
                        {
                            throw new NotImplementedException("MathsChannel GNSS datasource not handled - " + item.InsertText);
                        }
                        break;
                }

                // The doubled braces write literal braces around the source, so "std_Heading"
                // gives "ds:std_Heading{vbox.heading_deg}".
                return $"ds:{item.InsertText}{{{source}}}";
            }

            /// <summary>
            /// Returns the data source (scene XML format) for the GPS parameter.
            /// </summary>
            /// <param name="gpsSource"></param>
            /// <param name="accelerationUnits"></param>
            /// <param name="distanceUnits"></param>
            /// <param name="speedUnits"></param>
            /// <returns></returns>
            public static string GetVBoxSource(GpsParameterSourceType gpsSource, AccelerationUnit accelerationUnits, DistanceUnit distanceUnits, SpeedUnit speedUnits)
            {
                string source = string.Empty;

                // Sources with a fixed scale carry it in the string. Latitude and longitude, held
                // in 1e-7 degree steps, use scaling=0.0000001, and the gradient ratio uses 100.0
                // to give a percentage. Speed, distance and acceleration scales come from Helper
                // for the unit passed in. A source type with no case returns an empty string.
                switch (gpsSource)
                {
                    case GpsParameterSourceType.Satellites:
                        source = "vbox.sats_used";
                        break;
                    case GpsParameterSourceType.UtcTime:
                        source = "vbox.utc_ms";
                        break;
                    case GpsParameterSourceType.LocalTime:
                        source = "vbox.local_ms";
                        break;
                    case GpsParameterSourceType.Latitude:
                        source = "vbox.lat_degE7 scaling=0.0000001";
                        break;
                    case GpsParameterSourceType.Longitude:
                        source = "vbox.lng_degE7 scaling=0.0000001";
                        break;
                    case GpsParameterSourceType.Speed:
                        source = "vbox.speed_gnd_mps scaling=" + Helper.GetSpeedScaling(speedUnits);
                        break;
                    case GpsParameterSourceType.Heading:
                        source = "vbox.heading_deg";
                        break;
                    case GpsParameterSourceType.Height:
                        source = "vbox.alt_msl_m scaling=" + Helper.GetDistanceScaling(distanceUnits);
                        break;
                    case GpsParameterSourceType.LongitudinalAcceleration:
                        source = "vbox.lng_acc_smth_mps2 scaling=" + Helper.GetAccelScaling(accelerationUnits);
                        break;
                    case GpsParameterSourceType.LateralAcceleration:
                        source = "vbox.lat_acc_smth_mps2 scaling=" + Helper.GetAccelScaling(accelerationUnits);
                        break;
                    case GpsParameterSourceType.ComboG:
                        source = "vbox.combo_acc_smth_mps2 scaling=" + Helper.GetAccelScaling(accelerationUnits);
                        break;
                    case GpsParameterSourceType.RadiusOfTurn:
                        source = "vbox.turn_radius_smth_m scaling=" + Helper.GetDistanceScaling(distanceUnits);
                        break;
                    case GpsParameterSourceType.VerticalSpeed:
                        source = "vbox.speed_d_mps scaling=" + Helper.GetSpeedScaling(speedUnits);
                        break;
                    case GpsParameterSourceType.DayOfMonth:
                        source = "system.day";
                        break;
                    case GpsParameterSourceType.Month:
                        source = "system.month";
                        break;
                    case GpsParameterSourceType.Year:
                        source = "system.year";
                        break;
                    case GpsParameterSourceType.Flags:
                        source = "gnss.flags";
                        break;
                    case GpsParameterSourceType.Hori_acc_mm:
                        source = "gnss.hori_acc_mm";
                        break;
                    case GpsParameterSourceType.Vert_acc_mm:
                        source = "gnss.vert_acc_mm";
                        break;
                    case GpsParameterSourceType.Spd_acc_mm:
                        source = "gnss.spd_acc_mm";
                        break;
                    case GpsParameterSourceType.Hdg_acc_mm:
                        source = "gnss.hdg_acc_mm";
                        break;
                    case GpsParameterSourceType.Pos_dop:
                        source = "gnss.pos_dop";
                        break;
                    case GpsParameterSourceType.DistanceSincePowerup:
                        source = "vbox.dist_total_m scaling=" + Helper.GetDistanceScaling(distanceUnits);
                        break;
                    case GpsParameterSourceType.DistanceSinceStationary:
                        source = "vbox.dist_run_m scaling=" + Helper.GetDistanceScaling(distanceUnits);
                        break;
                    case GpsParameterSourceType.TimeMoving:
                        source = "vbox.period_moving_ext_ms";
                        break;
                    case GpsParameterSourceType.TimeStationary:
                        source = "vbox.period_stationary_ms";
                        break;
                    case GpsParameterSourceType.GradientPercentage:
                        source = "vbox.gradient_ratio scaling=100.0";
                        break;
                    case GpsParameterSourceType.VBoxSolutionType:
                        source = "vbox.solution_type";
                        break;
                }

                return source;
            }

            /// <summary>
            /// Replaces the function as per the required Scene XML format.
            /// </summary>
            /// <param name="expression"></param>
            /// <param name="functionToReplace"></param>
            /// <param name="replaceWith"></param>
            /// <returns></returns>
            public static string ReplaceFunction(string expression, string functionToReplace, string replaceWith)
            {
                //Make sure there is a "(" at the end of the functionToReplace
                if (!functionToReplace.EndsWith("("))
                {
                    // After this step, a two-argument call functionToReplace(a,b) is rewritten as
                    // "(" + a + replaceWith + b + ")". The parentheses inside each call must be
                    // balanced, because the scans below walk forward until the parenthesis count
                    // returns to zero.
                    functionToReplace += "(";
                }

                //Make sure the string to replace is capitalised correctly so our sizing functions below work correctly
                foreach (var index in expression.AllIndexesOf(functionToReplace, true))
                {
                    // Overwriting in place keeps every found index valid, because the canonical
                    // text is the same length as the text it replaces.
                    expression = expression.Remove(index, functionToReplace.Length);
                    expression = expression.Insert(index, functionToReplace);
                }

                //Replace the function while there is a function to replace
                while (expression.Contains(functionToReplace))
                {
                    int numOpenParen = 1;
                    StringBuilder expressionToReplaceBuilder = new StringBuilder(functionToReplace);
                    // LastIndexOf takes the rightmost call, which is the innermost one when calls
                    // are nested, so its arguments never contain another call of the same
                    // function. "Pow(Pow(a,2),3)" first becomes "Pow((a**2),3)" and then
                    // "((a**2)**3)". The scan starts just after the opening '(' with one
                    // parenthesis counted as open.
                    int charIndex = expression.LastIndexOf(functionToReplace) + functionToReplace.Length;

                    //Create a string of the entire expression
                    while (numOpenParen > 0)
                    {
                        // Characters are copied until the count returns to zero, so
                        // expressionToReplace ends at the call's own closing ')'. For "Max(a,(b))"
                        // it captures the whole call rather than stopping at the first ')'.
                        char character = expression[charIndex++];
                        expressionToReplaceBuilder.Append(character);

                        if (character == '(')
                        {
                            numOpenParen++;
                        }
                        else if (character == ')')
                        {
                            numOpenParen--;
                        }
                    }

                    string expressionToReplace = expressionToReplaceBuilder.ToString();
                    expressionToReplaceBuilder.Clear();
                    numOpenParen = 0;
                    string firstArgument;
                    string secondArgument;
                    bool closed = false;
                    // The second pass reads the captured call again, starting just after the
                    // function name and its '('. If it reaches the closing ')' at depth zero
                    // before finding a separator, the call had only one argument.
                    charIndex = functionToReplace.Length;

                    //Pull apart the function into its two sizes
                    while (true)
                    {
                        // The argument separator is a comma, as in the English-formatted
                        // expression; only a separator at nesting depth zero splits the two
                        // arguments.
                        if (expressionToReplace[charIndex] == ',' && numOpenParen == 0)
                        {
                            charIndex += 1;
                            closed = true; break;
                        }
                        if (expressionToReplace[charIndex] == ')' && numOpenParen == 0)
                        { break; }
                        expressionToReplaceBuilder.Append(expressionToReplace[charIndex]);
                        if (expressionToReplace[charIndex] == '(')
                        {
                            numOpenParen++;
                        }
                        else if (expressionToReplace[charIndex] == ')')
                        {
                            numOpenParen--;
                        }
                        charIndex += 1;
                    }
                    firstArgument = expressionToReplaceBuilder.ToString();
                    expressionToReplaceBuilder.Clear();
                    if (closed)
                    {
                        while (true)
                        {
                            // The second argument runs up to the final character, which is the
                            // call's own closing ')', so it is excluded; "Pow(a,(b+1))" yields
                            // firstArgument "a" and secondArgument "(b+1)".
                            if (charIndex == expressionToReplace.Length - 1 && numOpenParen == 0)
                            { break; }
                            expressionToReplaceBuilder.Append(expressionToReplace[charIndex]);
                            if (expressionToReplace[charIndex] == '(')
                            {
                                numOpenParen++;
                            }
                            else if (expressionToReplace[charIndex] == ')')
                            {
                                numOpenParen--;
                            }
                            charIndex++;
                        }
                        secondArgument = expressionToReplaceBuilder.ToString();
                    }
                    else
                    {
                        // A single-argument call gets "0" as its right operand, so "Round(x)"
                        // becomes "(x#0)".
                        secondArgument = "0";
                    }

                    //Replace the function with the specified function
                    expression = expression.Replace(expressionToReplace, "(" + firstArgument + replaceWith + secondArgument + ")");
                }

                return expression;
            }

            #endregion

            /// <summary>
            /// Return the background image and size from the element.
            /// </summary>
            public static bool GetBackgroundImage(Dictionary<string, ImageLink> images, ISceneElement element, ref KeyValuePair<string, ImageLink> backgroundImage)
            {
                // Returns the first image, in dictionary enumeration order, whose size equals the
                // element's size. A transparent element that is not a carousel is matched by its
                // SaveName as the dictionary key. Any other element is matched by image path. With
                // no match the method returns false and leaves backgroundImage as the caller
                // passed it.
                bool foundBackgroundImage = false;
                if (element.IsBackgroundTransparent && element.ElementType != ElementType.Carousel)
                {
                    foreach (var image in images.Where(i => i.Key == element.SaveName && i.Value.Size == element.Size))
                    {
                        foundBackgroundImage = true;
                        backgroundImage = image;
                        break;
                    }
                }
                else
                {
                    // A carousel takes its path from CarouselBackgroundImage, which is read
                    // through IRangeElement, so a carousel element has to implement that interface
                    // for the cast to succeed.
                    string requiredBackground = element.ElementType == ElementType.Carousel ? ((IRangeElement)element).CarouselBackgroundImage : element.BackgroundImage;

                    foreach (var image in images.Where(i => i.Value.Path == requiredBackground && i.Value.Size == element.Size))
                    {
                        foundBackgroundImage = true;
                        backgroundImage = image;
                        break;
                    }
                }

                return foundBackgroundImage;
            }


            /// <summary>
            /// Writes one multibar element with a graphics_bar child for each bar graphic. The
            /// _screen_pos, _size and _selectedbar attributes are written only when no background
            /// image was supplied. When one was supplied, it replaces the bar's own image in the
            /// background attribute. Every attribute, including those the callbacks write, must
            /// come before the first child, because XmlWriter rejects attributes once element
            /// content has started.
            /// </summary>
            public static void MultiBarProperties(XmlWriter writer, IBarElement bar, string backgroundImage, List<VciBin> vciBins, bool isSnapshot, int selectedBarIndex, ISaveCallbacks callbacks)
            {
                writer.WriteStartElement("multibar");
                writer.WriteAttributeString("name", bar.SaveName);
                if (String.IsNullOrEmpty(backgroundImage))
                {
                    writer.WriteAttributeString("_screen_pos", $"({(int)bar.Location.X},{(int)bar.Location.Y})");
                    // A 0×0 Size with an OriginalSize present falls back to OriginalSize.
                    // Positions and sizes are cast to int, which truncates, so 120.8 is written as
                    // 120.
                    Size size = bar.OriginalSize != null && bar.Size.Width == 0 && bar.Size.Height == 0
                        ? new Size(bar.OriginalSize.Value.Width, bar.OriginalSize.Value.Height)
                        : new Size(bar.Size.Width, bar.Size.Height);
                    writer.WriteAttributeString("_size", $"({(int)size.Width},{(int)size.Height})");
                    writer.WriteAttributeString("_selectedbar", selectedBarIndex.ToString());
                }
                callbacks.WriteDataSource(writer, bar.Parameter, vciBins, isSnapshot);
                writer.WriteAttributeString("background", string.IsNullOrEmpty(backgroundImage) ? bar.BackgroundImage : backgroundImage);
                // Only bit 0 is set, and it is written as eight upper-case hex digits:
                // "0x00000001".
                int flags = 0;
                flags |= 1;
                writer.WriteAttributeString("flags", $"0x{flags:X8}");
                callbacks.WriteGroupAttribute(writer, bar);
                writer.WriteAttributeString("_transparent", bar.IsBackgroundTransparent ? "true" : "false");
                foreach (var toWrite in bar.BarGraphics)
                {
                    WriteBarGraphic(writer, toWrite);
                }

                writer.WriteEndElement();
            }

            private static void WriteBarGraphic(XmlWriter writer, IBarGraphic bar)
            {
                writer.WriteStartElement("graphics_bar");
                Size size = bar.OriginalSize != null && bar.Size.Width == 0 && bar.Size.Height == 0
                    ? new Size(bar.OriginalSize.Value.Width, bar.OriginalSize.Value.Height)
                    : new Size(bar.Size.Width, bar.Size.Height);
                // Size and Location are written through their own ToString inside parentheses, not
                // with the int casts that the multibar element uses.
                writer.WriteAttributeString("size", $"({size})");
                writer.WriteAttributeString("offset", $"({bar.Location})");
                writer.WriteAttributeString("colour", Colour(bar.Colour));
                writer.WriteAttributeString("range", $"({bar.RangeMinimum},{bar.RangeMaximum})");
                // The barmode combines the fill direction with the end that holds the minimum.
                // Vertical modes test for Bottom and horizontal modes test for Left. BottomToTop
                // with the minimum at the bottom writes "bottom_top_min", and with the minimum
                // anywhere else writes "bottom_top_max". A fill direction with no case writes no
                // barmode.
                switch (bar.FillDirection)
                {
                    case FillDirectionType.BottomToTop:
                        writer.WriteAttributeString("barmode", $"bottom_top_{(bar.MinimumPosition == MinimumValuePosition.Bottom ? "min" : "max")}");
                        break;
                    case FillDirectionType.LeftToRight:
                        writer.WriteAttributeString("barmode", $"left_right_{(bar.MinimumPosition == MinimumValuePosition.Left ? "min" : "max")}");
                        break;
                    case FillDirectionType.RightToLeft:
                        writer.WriteAttributeString("barmode", $"right_left_{(bar.MinimumPosition == MinimumValuePosition.Left ? "min" : "max")}");
                        break;
                    case FillDirectionType.TopToBottom:
                        writer.WriteAttributeString("barmode", $"top_bottom_{(bar.MinimumPosition == MinimumValuePosition.Bottom ? "min" : "max")}");
                        break;
                }

                writer.WriteEndElement();
            }

            public static string Colour(Color colour)
            {
                // Alpha comes first, so opaque red is written as "(255,255,0,0)".
                return $"({colour.A},{colour.R},{colour.G},{colour.B})";
            }

            #region "Colour Block"

            /// <summary>
            /// Writes the colourblock to the xml.
            /// </summary>
            /// <param name="writer"></param>
            /// <param name="colourBlock"></param>
            /// <param name="backgroundImage"></param>
            /// <param name="isSnapshot"></param>
            public static void ColourBlock(XmlWriter writer, IColourBlockElement colourBlock, string backgroundImage, List<VciBin> vciBins, bool isSnapshot, ISaveCallbacks callbacks)
            {
                // Writes one colour_block element, with _screen_pos only when no background image
                // was supplied. In that case the block's own image goes into background; otherwise
                // the supplied image does. Four points (minimum, stop 1, stop 2 and maximum) are
                // written as value and colour pairs, each colour in Colour's (A,R,G,B) form. The
                // offset is always (0,0).
                writer.WriteStartElement("colour_block");
                writer.WriteAttributeString("name", colourBlock.SaveName);
                if (String.IsNullOrEmpty(backgroundImage))
                {
                    writer.WriteAttributeString("_screen_pos", $"({(int)colourBlock.Location.X},{(int)colourBlock.Location.Y})");
                }
                callbacks.WriteGroupAttribute(writer, colourBlock);
                callbacks.WriteDataSource(writer, colourBlock.Parameter, vciBins, isSnapshot);
                writer.WriteAttributeString("background", String.IsNullOrEmpty(backgroundImage) ? colourBlock.BackgroundImage : backgroundImage);
                writer.WriteAttributeString("size", $"({colourBlock.Size.ToString(CultureInfo.InvariantCulture)})");
                writer.WriteAttributeString("offset", "(0,0)");
                // Size, range and stop values are written in the invariant format, whatever the
                // machine's decimal separator.
                writer.WriteAttributeString("range_min", colourBlock.RangeMinimum.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("colour_min", Colour(colourBlock.StartColour));
                writer.WriteAttributeString("range_stop_1", colourBlock.Stop1Value.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("colour_stop_1", Colour(colourBlock.Stop1Colour));
                writer.WriteAttributeString("range_stop_2", colourBlock.Stop2Value.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("colour_stop_2", Colour(colourBlock.Stop2Colour));
                writer.WriteAttributeString("range_max", colourBlock.RangeMaximum.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("colour_max", Colour(colourBlock.EndColour));
                writer.WriteAttributeString("_transparent", colourBlock.IsBackgroundTransparent ? "true" : "false");
                writer.WriteAttributeString("_autoCalcStopValues", colourBlock.AutoCalculateStopValues ? "true" : "false");
                writer.WriteEndElement();
            }
            #endregion

            #region "Data Logger"

            /// <summary>
            /// Wraps a single vbo element inside datalogger. The line length and prebuffer_period_s
            /// are attributes of vbo, so they are written before SaveChannels. Once the channel
            /// elements have been written as children, the writer accepts no more attributes on
            /// vbo.
            /// </summary>
            internal static void DataLogger(XmlWriter writer, ISceneSettings sceneSettings, List<VciBin> vciBins, List<System.Xml.Linq.XElement> dataLoggerExtraChannels, ProductType product)
            {
                writer.WriteStartElement("datalogger");

                writer.WriteStartElement("vbo");

                SaveDataLineLength(writer, sceneSettings, product);

                writer.WriteAttributeString("prebuffer_period_s", sceneSettings.GeneralSettings.Logging.PrebufferPeriodSeconds.ToString());

                SaveChannels(writer, sceneSettings, vciBins, dataLoggerExtraChannels, product);

                writer.WriteEndElement();

                writer.WriteEndElement();
            }

            private static void SaveChannel(XmlWriter writer, string header, string columnName, string units, string format, string datasource)
            {
                writer.WriteStartElement("channel");
                writer.WriteAttributeString("header", header);
                // Spaces in the column name become underscores, so "Lap Time" is written as
                // colname "Lap_Time". The other values are written unchanged.
                writer.WriteAttributeString("colname", columnName.Replace(' ', '_'));
                writer.WriteAttributeString("units", units);
                writer.WriteAttributeString("format", format);
                writer.WriteAttributeString("datasource", datasource);
                writer.WriteEndElement();
            }

            #endregion

        }

        #endregion

        #region "SaveRoutines"

        #region "TempFileCreation"

        /// <summary>
        /// Closes the scene xml tags.
        /// </summary>
        /// <param name="writer"></param>
        public static void CloseSceneXmlTags(XmlWriter writer)
        {
            // Close datalogger
            writer.WriteEndElement();
            // Close Graphics
            writer.WriteEndElement();
            // Close UnitCFG
            writer.WriteEndElement();

            // WriteEndDocument closes every element that is still open, including the RLCFG root
            // opened in WriteSceneXml. Flush then pushes buffered text to the file or stream. The
            // writer itself is not closed or disposed here.
            writer.WriteEndDocument();
            writer.Flush();
        }

        public static XmlWriter CreateSceneXml(
            string tempFolderName,
            string softwareVersion,
            string vehicleDatabaseVersion,
            string circuitDatabaseVersion,
            bool isWebApp,
            object element,
            object group,
            string unitCfgSectionName,
            string unitCfgUserName,
            ProductType product
            )
        {
            //If the folder doesn't exist, create it.
            CheckFolderExists(tempFolderName);
            // Writes to SCENE.XML in tempFolderName and replaces any existing file. The returned
            // writer is positioned inside the open scene element. The caller writes the scene
            // contents, then calls CloseSceneXmlTags, and the file stays open until the writer is
            // disposed.
            var writer = XmlWriter.Create(Path.Combine(tempFolderName, "SCENE.XML"), GetXmlSettings());
            WriteSceneXml(writer, softwareVersion, vehicleDatabaseVersion, circuitDatabaseVersion, isWebApp, element, group, unitCfgSectionName, unitCfgUserName, product);
            return writer;
        }

        public static XmlWriter CreateSceneXml(MemoryStream stream,
            string softwareVersion,
            string vehicleDatabaseVersion,
            string circuitDatabaseVersion,
            bool isWebApp,
            object element,
            object group,
            string unitCfgSectionName,
            string unitCfgUserName,
            ProductType product
            )
        {
            // Same sequence as the folder overload, but the document goes into the stream and
            // nothing is written to disk. The stream holds a complete document only after
            // CloseSceneXmlTags has run.
            var writer = XmlWriter.Create(stream, GetXmlSettings());
            WriteSceneXml(writer, softwareVersion, vehicleDatabaseVersion, circuitDatabaseVersion, isWebApp, element, group, unitCfgSectionName, unitCfgUserName, product);
            return writer;
        }

        private static void WriteSceneXml(
            XmlWriter writer,
            string softwareVersion,
            string vehicleDatabaseVersion,
            string circuitDatabaseVersion,
            bool isWebApp,
            object element,
            object group,
            string unitCfgSectionName,
            string unitCfgUserName,
            ProductType product)
        {
            // WriteVersionInformation runs straight after RLCFG opens, because its output is
            // attributes of RLCFG and must come before any content. Targets gets null when both
            // element and group are null, and an empty CAN signal list otherwise. The unit config,
            // graphics and scene elements are then opened in that order and left open for the
            // caller.
            writer.WriteStartDocument();
            writer.WriteStartElement("RLCFG");

            WriteVersionInformation(writer, softwareVersion, vehicleDatabaseVersion, circuitDatabaseVersion, isWebApp, product);
            FileRoutines.Save.Targets(writer, element == null && group == null ? null : new List<CanSignal>(), product);

            // Open UnitCFG
            writer.WriteStartElement(unitCfgSectionName);
            // The section name is used as an element name, so it has to be a valid XML name. The
            // user attribute is left out when no user name is given.
            if (!String.IsNullOrEmpty(unitCfgUserName))
            {
                writer.WriteAttributeString("user", unitCfgUserName);
            }

            // Open Graphics
            writer.WriteStartElement("graphics");

            // Open Scene
            writer.WriteStartElement("scene");
        }

        /// <summary>
        /// Writes the file version information to the scene xml.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="softwareVersion"></param>
        /// <param name="vehicleDatabaseVersion"></param>
        /// <param name="circuitDatabaseVersion"></param>
        /// <param name="isWebApp"></param>
        public static void WriteVersionInformation(XmlWriter writer, string softwareVersion, string vehicleDatabaseVersion, string circuitDatabaseVersion, bool isWebApp, ProductType product)
        {
            //Write the version
            writer.WriteAttributeString("version", FileVersion(product).ToString());
            // The created stamp is local time in the form yyyy-MM-ddTHH:mm:ss, with no time zone
            // offset.
            string dateText = XmlConvert.ToString(System.DateTime.Now, "yyyy-MM-dd");
            string timetext = XmlConvert.ToString(System.DateTime.Now, "HH:mm:ss");

            writer.WriteAttributeString("created", dateText + "T" + timetext);

            // Each optional version string is written only when it has a value, so an empty one
            // leaves its attribute out instead of writing an empty value.
            if (!String.IsNullOrEmpty(softwareVersion))
            {
                writer.WriteAttributeString("software_version", softwareVersion);
            }

            if (!String.IsNullOrEmpty(vehicleDatabaseVersion))
            {
                writer.WriteAttributeString("vehicleDatabase_version", vehicleDatabaseVersion);
            }

            if (!String.IsNullOrEmpty(circuitDatabaseVersion))
            {
                writer.WriteAttributeString("circuitDatabase_version", circuitDatabaseVersion);
            }

            // bool.ToString gives capitalised "True" or "False", unlike the lower-case "true" and
            // "false" that the element writers use. FileRoutines carries the three-part assembly
            // version built in the static constructor.
            writer.WriteAttributeString("SceneCreatorWizard", isWebApp.ToString());
            writer.WriteAttributeString("FileRoutines", Version.ToString());
        }

        private static void CheckFolderExists(string folder)
        {
            if (!Directory.Exists(folder))
            {
                // CreateDirectory also creates any missing parent folders along the path.
                Directory.CreateDirectory(folder);
            }
        }

        private static XmlWriterSettings GetXmlSettings()
        {
            // Child elements are indented by two spaces. No encoding is set, so the XmlWriter
            // default of UTF-8 applies.
            return new XmlWriterSettings { Indent = true, IndentChars = "  " };
        }

        #endregion

        #region "Packaging"

        /// <summary>
        /// Tars the whole of tempFolder into VBOXHD.TAR inside that same folder, and the completion
        /// handler then encrypts the tar into outputFilePath. fileCreated is read as soon as
        /// Compress returns. The method therefore returns true only if the handler ran during that
        /// call and the output file existed afterwards.
        /// </summary>
        public static bool PackageSceneFile(string tempFolder, string outputFilePath, ProductType product)
        {
            bool fileCreated = false;

            string tarFilePath = Path.Combine(tempFolder, "VBOXHD.TAR");

            // The handler is removed after this compression, so a later one never writes to this
            // output path.
            EventHandler<CompressionCompleteEventArgs> onComplete = delegate (object sender, CompressionCompleteEventArgs args)
            {
                // The tar is encrypted into the scene file that Load.UnpackageSceneFile reads back.
                new TripleDESEncryption().Encrypt(tarFilePath, outputFilePath, ResolveEncryptionType(outputFilePath, product));

                // Compress may return 'true' if the compress seemed to be successful, however
                // this can be rejected, for example if the user does not have rights to write
                // on a particular device. Therefore we must validate the file is present before
                // allowing it to set itself up as the current file.
                if (File.Exists(outputFilePath))
                {
                    fileCreated = true;
                }
            };

            Tar.OnComplete += onComplete;
            Tar.Compress(tempFolder, tarFilePath, TarCompressionMode.AppendOrCreate);
            Tar.OnComplete -= onComplete;
            return fileCreated;
        }

        private static TripleDESEncryption.UnitType ResolveEncryptionType(string sceneFilePath, ProductType product)
        {
            // Only an HD1 file whose extension is not .EL2 gets the HD1 key type; an HD1 element
            // file and every other product get HD2. So "lap.HD1SN" saved for HD1 uses HD1, while
            // "gauge.EL2" saved for HD1 uses HD2.
            if (product == ProductType.HD1 && !String.Equals(Path.GetExtension(sceneFilePath), Hd1ElementFileExtension, StringComparison.OrdinalIgnoreCase))
                return TripleDESEncryption.UnitType.HD1;
            else
                return TripleDESEncryption.UnitType.HD2;
        }
        #endregion

        #endregion
    }
}
