/*
 * Reads lap-timing gates, advanced logging triggers, performance tests and scene graphics from XML
 * elements into the settings objects passed in, and unpacks an encrypted scene archive into a
 * folder. VBoxHdXml and SceneXmlSettings walk the root's children and dispatch each one by local
 * name to loader methods or to callbacks. Most loaders write straight into the given settings
 * instead of building new objects. Unrecognised elements usually add a line of text to the shared
 * warnings list instead of failing. LoadPerformanceTests switches the thread's current culture to
 * invariant while it parses and puts the old culture back at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ZenveTec;
using Racelogic.Compression;
using Racelogic.Core;
using Racelogic.DataSource;
using Racelogic.Permissions;

using Racelogic.Utilities;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static partial class Load
        {
            #region Lap Timing

            /// <summary>
            /// Walks the children of the lap-timing element. A settings child fills gate width,
            /// ignore counts and the second-start-line flag, and a gates child yields split points
            /// in document order. The split points are returned and are also assigned to settings
            /// at the end, along with the flag. Example: gates with start, split and finish
            /// children return a three-item list in that order and set IsStartFinishStartOnly.
            /// </summary>
            internal static List<SplitPoint> LoadLapTiming(XElement lapTimingElement, LapTimingSettings settings, List<string> warnings)
            {

                // Collects gates from every gates element in the order they appear. When no gate
                // matches, the list stays empty and that empty list is still assigned to settings.
                List<SplitPoint> splitPoints = new List<SplitPoint>();

                // Shared scratch value for both ignore_gates counts; each TryParse overwrites it
                // before it is used.
                int intValue;
                // Stays false unless a _software child carries the flag. It is applied to settings
                // only after all gates are read.
                bool useSecondStartLine = false;

                // LAP_TIMING element describes start and finish lines ("Gates")
                foreach (XElement element in lapTimingElement.Elements())
                {
                    // Only settings and gates are understood at this level; any other child name
                    // adds a warning and is skipped.
                    switch (element.Name.LocalName)
                    {
                        // SETTINGS element describes lap timing settings
                        case "settings":
                            foreach (XElement child in element.Elements())
                            {
                                switch (child.Name.LocalName)
                                {
                                    case "_software":
                                        // Save.VBox writes the flag under its own name.
                                        XAttribute softwareAttribute = child.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "simple_tt") || string.Equals(a.Name.LocalName, "Bravarex_use_split_as_start_line_enabled"));
                                        if (softwareAttribute != null)
                                        {
                                            // The comparison is case-sensitive, so True or 1 leave
                                            // the flag false.
                                            useSecondStartLine = string.Equals(softwareAttribute.Value, "true");
                                        }
                                        break;
                                    case "check_gates":
                                        // Only dist_m is read; a missing or unparsable value
                                        // leaves GateWidthMetres as it was.
                                        XAttribute checkGatesAttribute = child.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "dist_m"));
                                        double checkGatesValue;
                                        // Parsed with the invariant culture and with thousands
                                        // separators allowed, so 1,250.5 reads as 1250.5 whatever
                                        // the machine's locale.
                                        if ((checkGatesAttribute != null) && double.TryParse(checkGatesAttribute.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out checkGatesValue))
                                        {
                                            // A later start or start_finish gate overwrites this
                                            // width, so element order decides which value wins.
                                            settings.GateWidthMetres = checkGatesValue;
                                        }
                                        break;
                                    case "ignore_gates":
                                        // Save.VBox writes the counts as start_finish and finish.
                                        XAttribute ignoreGatesAttribute = child.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "start_dist_m") || string.Equals(a.Name.LocalName, "start_finish"));
                                        // This first lookup takes the start line count under
                                        // either attribute name, and the second lookup below does
                                        // the same for the finish line count.
                                        if (ignoreGatesAttribute != null && int.TryParse(ignoreGatesAttribute.Value, out intValue))
                                        {
                                            settings.IgnoreStartLineCount = intValue;
                                        }
                                        // Reuses the scratch variable for the finish count; if
                                        // only one of the two attributes is present, the other
                                        // count keeps its prior value.
                                        ignoreGatesAttribute = child.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "fin_dist_m") || string.Equals(a.Name.LocalName, "finish"));
                                        if (ignoreGatesAttribute != null && int.TryParse(ignoreGatesAttribute.Value, out intValue))
                                        {
                                            settings.IgnoreFinishLineCount = intValue;
                                        }
                                        break;
                                    default:
                                        // period_ms and gates_ctrl are accepted without a warning,
                                        // but their values are not read.
                                        if ((child.Name.LocalName != "period_ms") && (child.Name.LocalName != "gates_ctrl"))
                                        {
                                            warnings.Add("LapTiming Settings element not recognised - " + child.Name.LocalName);
                                        }
                                        
                                        break;
                                }

                            }

                            break;

                        // GATES element defines lines
                        case "gates":
                            // Load start/finsh line type
                            // Save.VBox writes altstartfinish where older files have show.
                            XAttribute attribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "show") || string.Equals(a.Name.LocalName, "altstartfinish"));
                            // Only the first attribute matching either name is used.
                            if (attribute != null)
                            {
                                // Any value other than exactly all turns multiple start/finish
                                // lines off.
                                settings.UseMultipleStartFinishLines = string.Equals(attribute.Value, "all");
                            }

                            SplitPoint splitPoint = null;

                            // Each child is tested against the four gate names in turn; a child
                            // matching none is skipped without a warning.
                            foreach (XElement gateElement in element.Elements())
                            {
                                double width;
                                // CheckLocalName is tried name by name with the same out
                                // variables, so the values used in each branch come from the call
                                // that returned true.
                                if (FileRoutines.Load.CheckLocalName(gateElement, "start", out splitPoint, out width))
                                {
                                    splitPoints.Add(splitPoint);
                                    settings.GateWidthMetres = width;
                                    // Only a start gate sets this, and nothing here sets it back
                                    // to false, so one start gate anywhere in the element leaves
                                    // it true.
                                    settings.IsStartFinishStartOnly = true;
                                }
                                else if (FileRoutines.Load.CheckLocalName(gateElement, "start_finish", out splitPoint, out width))
                                {
                                    splitPoints.Add(splitPoint);
                                    settings.GateWidthMetres = width;
                                }
                                else if (FileRoutines.Load.CheckLocalName(gateElement, "finish", out splitPoint, out width))
                                {
                                    // Finish and split gates are added to the list but do not
                                    // change the gate width.
                                    splitPoints.Add(splitPoint);
                                }
                                else if (FileRoutines.Load.CheckLocalName(gateElement, "split", out splitPoint, out width))
                                {
                                    splitPoints.Add(splitPoint);
                                }
                            }

                            break;

                        default:
                            warnings.Add("LapTiming element not recognised - " + element.Name.LocalName);
                            break;
                    }
                }

                // The splits go in first, as the editor's settings take the second start line from
                // them when the flag is set.
                settings.SplitsList = splitPoints;
                settings.UseSplitAsSecondStartLine = useSecondStartLine;

                return splitPoints;
            }

            #endregion Lap Timing
            #region Data Controls

            /// <summary>
            /// Sets the advanced logging start and stop triggers from a signals list and a controls
            /// list. Signals supply the data source and evaluation function, and each control
            /// supplies its trigger type and hold time. The method returns before changing anything
            /// when advanced logging settings are absent or no signals child exists.
            /// </summary>
            private static void LoadDataControls(XElement dataControlsElement, ISceneSettings sceneSettings, List<VciBin> vciBins)
            {
                ILoggingSettings settings = sceneSettings.GeneralSettings.Logging;

                // With no advanced logging object there is nothing to fill, so the mode is not
                // changed either.
                if (settings.AdvancedLogging == null)
                {
                    return;
                }

                // A10 File
                XElement signalsElement = dataControlsElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "signals"));

                if (signalsElement == null)
                {
                    return;
                }

                // Set as soon as a signals child exists, before any signal or control is checked,
                // so a file whose signals list has no usable entry still ends in advanced mode.
                settings.Mode = LogModeType.Advanced;

                // Get signals referenced in A10 File
                string startDataSource = null, startEvalFunction = null, stopDataSource = null, stopEvalFunction = null;

                // The first signal with both attributes becomes the start trigger, and every later
                // one overwrites the stop trigger. With signals A, B and C, start is A and stop is
                // C. Signals missing either attribute are skipped.
                foreach (XElement element in signalsElement.Elements().Where(e => string.Equals(e.Name.LocalName, "signal")))
                {
                    XAttribute dataSourceAttribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "datasource"));
                    XAttribute evalFunctionAttribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "evalfn"));

                    if ((dataSourceAttribute != null) && (evalFunctionAttribute != null))
                    {
                        if (startDataSource == null)
                        {
                            startDataSource = dataSourceAttribute.Value;
                            startEvalFunction = evalFunctionAttribute.Value;
                        }
                        else
                        {
                            stopDataSource = dataSourceAttribute.Value;
                            stopEvalFunction = evalFunctionAttribute.Value;
                        }
                    }
                }

                // Leaves only when neither the start pair nor the stop pair is complete. A single
                // usable signal fills start only, and stop stays null.
                if (((startDataSource == null) || (startEvalFunction == null)) && ((stopDataSource == null) || (stopEvalFunction == null)))
                {
                    return;
                }

                // Controls are looked for only after usable signals were found; without a controls
                // child no trigger is set here.
                XElement controlsElement = dataControlsElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "controls"));

                if (controlsElement == null)
                {
                    return;
                }

                int intValue = 0;

                // Each control needs chngfn and an integer true_ms. Controls lacking either, or
                // with an unparsable hold time, are skipped.
                foreach (XElement element in controlsElement.Elements().Where(e => string.Equals(e.Name.LocalName, "control")))
                {
                    XAttribute triggerTypeAttribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "chngfn"));
                    XAttribute holdTimeAttribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "true_ms"));

                    if ((triggerTypeAttribute == null) || (holdTimeAttribute == null) || (!int.TryParse(holdTimeAttribute.Value, out intValue)))
                    {
                        continue;
                    }

                    // Only log_start and log_stop are applied, and other trigger types are
                    // ignored. A repeated type is applied again, so the last such control wins.
                    switch (triggerTypeAttribute.Value)
                    {
                        case "log_start":
                            // The chngfn text is passed along with the eval function, and vciBins
                            // is handed on unchanged to the data source setter.
                            settings.AdvancedLogging.SetDataSource(AdvancedLoggingEvent.StartLogging, startDataSource, vciBins);
                            settings.AdvancedLogging.SetEvalFunction(AdvancedLoggingEvent.StartLogging, startEvalFunction, triggerTypeAttribute.Value);
                            // The hold time arrives in milliseconds and is stored in seconds:
                            // true_ms of 250 becomes 0.25.
                            settings.AdvancedLogging.SetTruePeriod(AdvancedLoggingEvent.StartLogging, intValue / 1000d);
                            break;

                        case "log_stop":
                            settings.AdvancedLogging.SetDataSource(AdvancedLoggingEvent.StopLogging, stopDataSource, vciBins);
                            settings.AdvancedLogging.SetEvalFunction(AdvancedLoggingEvent.StopLogging, stopEvalFunction, triggerTypeAttribute.Value);
                            settings.AdvancedLogging.SetTruePeriod(AdvancedLoggingEvent.StopLogging, intValue / 1000d);
                            break;
                    }
                }
            }

            #endregion Data Controls
            #region Performance Tests

            /// <summary>
            /// Replaces NaN and either infinity with 0 and returns any finite value unchanged. For
            /// example, a parsed NaN end value becomes 0.
            /// </summary>
            private static double CheckValueIsOk(double value)
            {
                if (double.IsInfinity(value) || double.IsNaN(value))
                {
                    value = 0;
                }

                return value;
            }

            /// <summary>
            /// Reads the end-of-test reset delay, then reads each test element into the list of
            /// tests already held by settings, using the test's id as the position in that list. A
            /// test changes only if its id parses to an index below the list count, start_kph
            /// exists, and end_m or end_kph exists. Such a test then gets units, start and end
            /// values, an optional mid speed, rollout and beep flags, and a standard or
            /// user-defined type, and is marked in use. Tests not named in the element keep their
            /// state.
            /// </summary>
            private static void LoadPerformanceTests(XElement element, ISceneSettings sceneSettings)
            {
                // Force UK/US culture settings
                CultureInfo ci = CultureInfo.CurrentCulture;
                // double.Parse below is called without a culture, so the invariant culture makes
                // 60.5 read as sixty and a half on any machine. The previous culture is restored
                // after all tests are read.
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

                IPerformanceTestSettings settings = sceneSettings.PerformanceTestSettings;

                // End of test delay
                XAttribute attribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "reset_delay_ms"));

                int intValue;
                // Only a positive whole number enables the reset: 2500 gives a 2.5 second delay,
                // while 0 or a negative or unparsable value leaves both settings untouched.
                if ((attribute != null) && (int.TryParse(attribute.Value, out intValue)) && (intValue > 0))
                {
                    settings.IsEndOfTestResetEnabled = true;
                    settings.EndOfTestDelaySeconds = intValue / 1000d;
                }

                // Load performance tests
                if (!element.IsEmpty)
                {
                    // The id attribute indexes this list directly, so ids select existing tests
                    // rather than creating new ones.
                    var tests = settings.AllTests;

                    foreach (XElement testElement in element.Elements().Where(e => string.Equals(e.Name.LocalName, "test")))
                    {
                        XAttribute idAttribute = testElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "id"));
                        XAttribute startKphAttribute = testElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "start_kph"));
                        XAttribute midKphAttribute = testElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "mid_kph"));
                        XAttribute endKphAttribute = testElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "end_kph"));
                        XAttribute endMAttribute = testElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "end_m"));
                        XAttribute rolloutAttribute = testElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "rollout"));
                        XAttribute beepAttribute = testElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "beep_eot"));
                        XAttribute speedUnitsAttribute = testElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "_speedunits"));
                        XAttribute distanceUnitsAttribute = testElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "_distanceunits"));

                        int index;
                        if ((idAttribute != null) && (int.TryParse(idAttribute.Value, out index)) && (index < tests.Count) && (startKphAttribute != null))
                        {
                            if ((endKphAttribute != null) || (endMAttribute != null))
                            {
                                SpeedUnit units = SpeedUnit.KilometresPerHour;
                                DistanceUnit distUnits = DistanceUnit.Metres;
                                // Enum.TryParse writes the default member when it fails, so
                                // kilometres per hour is set again explicitly. A missing attribute
                                // also keeps kilometres per hour, and distance units below follow
                                // the same pattern with metres.
                                if ((speedUnitsAttribute != null) && (!Enum.TryParse<SpeedUnit>(speedUnitsAttribute.Value, out units)))
                                {
                                    units = SpeedUnit.KilometresPerHour;
                                }
                                tests[index].SpeedUnits = units;
                                if ((distanceUnitsAttribute != null) && (!Enum.TryParse<DistanceUnit>(distanceUnitsAttribute.Value, out distUnits)))
                                {
                                    distUnits = DistanceUnit.Metres;
                                }
                                tests[index].DistanceUnits = distUnits;
                                // start_kph is read as a number and passed through
                                // ConvertFromDefaultSpeedUnit with the chosen speed unit.
                                tests[index].StartSpeed = double.Parse(startKphAttribute.Value).ConvertFromDefaultSpeedUnit(units);

                                // When both end_m and end_kph are present, the distance end wins,
                                // and end_kph and mid_kph are not read.
                                if (endMAttribute != null)
                                {
                                    tests[index].EndType = PerformanceTestEndType.Distance;
                                    tests[index].EndValue = CheckValueIsOk(double.Parse(endMAttribute.Value)).ConvertFromDefaultDistanceUnit(distUnits);
                                }
                                else
                                {
                                    // EndType is set before parsing, so it stays Speed even when
                                    // the end value text cannot be read.
                                    tests[index].EndType = PerformanceTestEndType.Speed;
                                    try
                                    {
                                        // Parsing sits inside try because end_kph can hold text
                                        // for an unlimited speed. CheckValueIsOk turns a NaN or
                                        // infinite result into 0.
                                        double doubleValue = double.Parse(endKphAttribute.Value);

                                        tests[index].EndValue = CheckValueIsOk(doubleValue).ConvertFromDefaultSpeedUnit(units);
                                    }
                                    catch (OverflowException)
                                    {
                                        // Overflow maps to double.MaxValue, the same value that
                                        // CheckForUserDefinedTest recognises as VMax.
                                        tests[index].EndValue = double.MaxValue;
                                    }
                                    catch (Exception)
                                    {
                                        // Any other parse failure sets MaxValue only for inf in
                                        // any letter case; other text leaves EndValue as it was.
                                        if (string.Equals(endKphAttribute.Value, "inf", StringComparison.OrdinalIgnoreCase))
                                        {
                                            tests[index].EndValue = double.MaxValue;
                                        }
                                    }

                                    // Mid speed is read only for speed-ended tests. It turns on
                                    // UseMidSpeed, which keeps the test from matching any standard
                                    // type except VMax.
                                    if (midKphAttribute != null)
                                    {
                                        tests[index].UseMidSpeed = true;
                                        tests[index].MidSpeed = CheckValueIsOk(double.Parse(midKphAttribute.Value)).ConvertFromDefaultSpeedUnit(units);
                                    }
                                }

                                // Rollout and beep flags change only when present, and only the
                                // exact lower-case true turns them on. Type detection runs after
                                // this because it reads units, end type, values, mid speed and
                                // rollout.
                                if (rolloutAttribute != null)
                                {
                                    tests[index].UseOneFootRollout = string.Equals(rolloutAttribute.Value, "true");
                                }

                                if (beepAttribute != null)
                                {
                                    tests[index].BeepAtEndOfTest = string.Equals(beepAttribute.Value, "true");
                                }

                                // Check for user defined test
                                CheckForUserDefinedTest(tests[index]);

                                // Test is in use
                                tests[index].InUse = true;
                            }
                        }
                    }
                }

                // Replace current culture settings
                CultureInfo.CurrentCulture = ci;
            }

            /// <summary>
            /// Sets the test's type when its values match a standard test and marks it user defined
            /// otherwise. Only tests in kilometres per hour and metres with no mid speed can match
            /// the listed types; any other combination can match only VMax. Speeds are checked with
            /// Compare and 1e-11, and distances with 0.01, and a result of zero counts as a match.
            /// Example: start 0, end speed 100 and rollout on give the one-foot-rollout 0 to 100
            /// type and user defined false.
            /// </summary>
            static private void CheckForUserDefinedTest(IPerformanceTest test)
            {
                bool isUserDefined = true;

                if ((test.SpeedUnits == SpeedUnit.KilometresPerHour) && (test.DistanceUnits == DistanceUnit.Metres) && (test.UseMidSpeed == false))
                {
                    if (test.EndType == PerformanceTestEndType.Speed)
                    {
                        // Acceleration tests must start at exactly zero. The end speed then picks
                        // 60, 100, 200 or 300 km/h, and rollout chooses the rollout variant.
                        if (test.StartSpeed == 0)
                        {
                            if (test.EndValue.Compare(60d, 1e-11) == 0)
                            {
                                test.SetTestTypeQuietly(test.UseOneFootRollout ? PerformanceTestType.ZeroToSixtyKmhOneFootRollout : PerformanceTestType.ZeroToSixtyKmh);
                                isUserDefined = false;
                            }
                            else if (test.EndValue.Compare(100, 1e-11) == 0)
                            {
                                test.SetTestTypeQuietly(test.UseOneFootRollout ? PerformanceTestType.ZeroToOneHundredKmhOneFootRollout : PerformanceTestType.ZeroToOneHundredKmh);
                                isUserDefined = false;
                            }
                            else if (test.EndValue.Compare(200, 1e-11) == 0)
                            {
                                test.SetTestTypeQuietly(test.UseOneFootRollout ? PerformanceTestType.ZeroToTwoHundredKmhOneFootRollout : PerformanceTestType.ZeroToTwoHundredKmh);
                                isUserDefined = false;
                            }
                            else if (test.EndValue.Compare(300, 1e-11) == 0)
                            {
                                test.SetTestTypeQuietly(test.UseOneFootRollout ? PerformanceTestType.ZeroToThreeHundredKmhOneFootRollout : PerformanceTestType.ZeroToThreeHundredKmh);
                                isUserDefined = false;
                            }
                            else if (test.EndValue.Compare(double.MaxValue, 1e-11) == 0)
                            {
                                // An end of double.MaxValue, set from inf or overflow when
                                // loading, means a top-speed run, which has no rollout variant.
                                test.SetTestTypeQuietly(PerformanceTestType.VMax);
                                isUserDefined = false;
                            }
                        }
                        else if (test.EndValue == 0)
                        {
                            // Braking tests must end at exactly zero and match only from 60 or 100
                            // km/h; rollout is not considered.
                            if (test.StartSpeed.Compare(60d, 1e-11) == 0)
                            {
                                test.SetTestTypeQuietly(PerformanceTestType.SixtyToZeroKmh);
                                isUserDefined = false;
                            }
                            else if (test.StartSpeed.Compare(100, 1e-11) == 0)
                            {
                                test.SetTestTypeQuietly(PerformanceTestType.OneHundredToZeroKmh);
                                isUserDefined = false;
                            }
                        }
                    }
                    // Distance tests
                    else
                    {
                        if (test.StartSpeed == 0)
                        {
                            // 201.168 and 402.336 metres are an eighth and a quarter of a mile,
                            // matched within 0.01 metres, with rollout choosing the variant.
                            if (test.EndValue.Compare(201.168d, 0.01d) == 0)
                            {
                                test.SetTestTypeQuietly(test.UseOneFootRollout ? PerformanceTestType.EigthOfAMileOneFootRollout : PerformanceTestType.EigthOfAMile);
                                isUserDefined = false;
                            }
                            else if (test.EndValue.Compare(402.336d, 0.01d) == 0)
                            {
                                test.SetTestTypeQuietly(test.UseOneFootRollout ? PerformanceTestType.QuarterOfAMileOneFootRollout : PerformanceTestType.QuarterOfAMile);
                                isUserDefined = false;
                            }
                        }
                    }
                }
                // Different speed units or mid speed in use - most likely a user defined test
                else
                {
                    // Only a top-speed run from zero is recognised here, whatever the units or mid
                    // speed.
                    if ((test.StartSpeed == 0) && (test.EndValue.Compare(double.MaxValue, 1e-11) == 0))
                    {
                        test.SetTestTypeQuietly(PerformanceTestType.VMax);
                        isUserDefined = false;
                    }
                }

                // Runs for every test that reaches this method, so a previously standard test that
                // no longer matches is switched to user defined.
                test.SetUserDefinedQuietly(isUserDefined);
            }

            /// <summary>
            /// Reads an index and a speed with hysteresis from the element's attributes, starting
            /// from index -1 and a speed and hysteresis of zero. Attributes are handled in document
            /// order, so speed_kph and hysteresis count only if a non-negative index attribute
            /// appears before them.
            /// </summary>
            private static void LoadNotifySpeed(XElement element, out int index, out SpeedWithHysteresis data)
            {
                index = -1;
                data = new SpeedWithHysteresis(0, 0);

                foreach (XAttribute attribute in element.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "index":
                            // int.TryParse writes 0 when it fails, so an unparsable index gives 0
                            // rather than -1.
                            int.TryParse(attribute.Value, out index);
                            break;

                        case "speed_kph":
                            double speed;
                            if ((index >= 0) && (double.TryParse(attribute.Value, out speed)))
                            {
                                data.ValueKph = speed;
                            }
                            break;

                        case "hysteresis":
                            double hysteresis;
                            if ((index >= 0) && (double.TryParse(attribute.Value, out hysteresis)))
                            {
                                data.Hysteresis = hysteresis;
                            }
                            break;
                    }
                }
            }

            #endregion Performance Tests

            #region SCENE.XML

            #region Scene Unpackaging

            // unpack a .scn file into a temporary directory
            public static string UnpackageSceneFile(string sceneFilePath, ProductType product, string tempFolder)
            {
                // Creates the target folder if needed, decrypts the scene file into an
                // intermediate tar inside it, extracts that gzip tar into the same folder, and
                // returns the folder path. The intermediate tar is deleted in the finally block
                // whether or not extraction worked, and a failed delete is swallowed so it does
                // not replace an exception from decryption or extraction.
                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                // The intermediate tar has a fixed name inside the temp folder and sits beside the
                // extracted files until it is removed below.
                string outFilePath = Path.Combine(tempFolder, "VBOXHD.TAR");

                try
                {
                    TripleDESEncryption encryption = new TripleDESEncryption();
                    // ResolveEncryptionType picks the encryption type from the file path and the
                    // product.
                    encryption.Decrypt(sceneFilePath, outFilePath, FileRoutines.ResolveEncryptionType(sceneFilePath, product));
                    Tar.Extract(outFilePath, tempFolder, Racelogic.Compression.TarCompressionMode.GZip);
                }
                finally
                {
                    try
                    {
                        if (File.Exists(outFilePath))
                        {
                            File.Delete(outFilePath);
                        }
                    }
                    catch
                    {

                    }
                }
                // Returns the same folder path that was passed in, which now holds the extracted
                // contents.
                return tempFolder;
            }

            #endregion Scene Unpackaging

            /// <summary>
            /// Loads the whole file into memory with XElement.Load and hands the root to the
            /// overload below; load errors reach the caller.
            /// </summary>
            public static List<VciBin> VBoxHdXml(string filePath, ISceneSettings sceneSettings, 
                ProductType product, List<string> warnings)
            {
                return VBoxHdXml(XElement.Load(filePath), sceneSettings, product, warnings);
            }

            /// <summary>
            /// Returns the VCI bins from the unit configuration. If several unitcfg or securecfg
            /// elements appear, the result from the last one is returned; if none appear, the
            /// result is null. targets is skipped silently, and any other child adds a warning.
            /// </summary>
            public static List<VciBin> VBoxHdXml(XElement root, ISceneSettings sceneSettings, 
                ProductType product, List<string> warnings)
            {
                List<VciBin> vciBins = null;

                foreach (XElement element in root.Elements())
                {
                    switch (element.Name.LocalName)
                    {
                        case "targets":
                            break;

                        // Both configuration kinds go through the same loader here, unlike
                        // SceneXmlSettings, which checks a permission for securecfg.
                        case "unitcfg":
                        case "securecfg":
                            vciBins = LoadUnitConfig(element, sceneSettings, product, warnings, true);
                            break;

                        default:
                            warnings.Add("VBOXHD.XML element not recognised - " + element.Name.LocalName);
                            break;
                    }
                }

                return vciBins;
            }

            /// <summary>
            /// Loads the file with XElement.Load and delegates to the overload below, passing
            /// callbacks on as given.
            /// </summary>
            public static void SceneXmlSettings(string filePath, ISceneSettings sceneSettings, 
                ProductType product, List<string> warnings, ILoadCallbacks callbacks = null)
            {
                SceneXmlSettings(XElement.Load(filePath), sceneSettings, product, warnings, callbacks);
            }

            /// <summary>
            /// Dispatches each root child: targets goes to the callbacks, unitcfg and securecfg go
            /// to the graphics loader, and anything else adds a warning.
            /// </summary>
            public static void SceneXmlSettings(XElement root, ISceneSettings sceneSettings, 
                ProductType product, List<string> warnings, ILoadCallbacks callbacks = null)
            {
                // A null callbacks argument is replaced with DefaultLoadCallbacks, so later calls
                // need no null checks.
                callbacks = callbacks ?? new DefaultLoadCallbacks();

                foreach (XElement element in root.Elements())
                {
                    switch (element.Name.LocalName)
                    {
                        case "targets":
                            callbacks.OnSceneTargets(element);
                            break;
                        case "unitcfg":
                            LoadSceneCfgGraphics(element, sceneSettings, warnings, callbacks);
                            break;
                        case "securecfg":
                            // securecfg is loaded only when the permission callback returns true;
                            // otherwise it is skipped without a warning.
                            if (!callbacks.CheckSceneCfgPermission(element))
                                break;
                            LoadSceneCfgGraphics(element, sceneSettings, warnings, callbacks);
                            break;
                      
                        default:
                            warnings.Add("SCENE.XML element not recognised - " + element.Name.LocalName);
                            break;
                    }
                }
            }

            /// <summary>
            /// Reads only the first graphics child of the configuration element. Its settings and
            /// scene children are loaded, and other children are ignored without a warning.
            /// </summary>
            private static void LoadSceneCfgGraphics(XElement cfgElement, ISceneSettings sceneSettings, List<string> warnings, ILoadCallbacks callbacks)
            {
                XElement graphicsElement = cfgElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "graphics"));
                if (graphicsElement == null)
                    return;

                foreach (XElement element in graphicsElement.Elements())
                {
                    switch (element.Name.LocalName)
                    {
                        // Settings element contains scene graphics general settings
                        case "settings":
                            LoadGraphicsSettings(element, sceneSettings, warnings);
                            break;

                        // Download scene, unpack image/needle/ini files
                        case "scene":
                            // The scene is loaded into settings before OnSceneGraphics runs, so
                            // the callback sees the track settings and stored element copies
                            // already in place.
                            LoadSceneElement(element, sceneSettings, warnings, callbacks);

                            callbacks.OnSceneGraphics(element);
                            break;
                    }
                }
            }

            /// <summary>
            /// Copies scene parts into LoadedSceneElements. Graphics children are appended one by
            /// one, while images, needles, fonts and layouts each replace the stored element, so
            /// the last of each name wins. video_mappings goes to the callback, and other names are
            /// ignored.
            /// </summary>
            static private void LoadSceneElement(XElement sceneElement, ISceneSettings sceneSettings, List<string> warnings, ILoadCallbacks callbacks)
            {
                var elements = sceneSettings.LoadedSceneElements;

                foreach (XElement child in sceneElement.Elements())
                {
                    switch (child.Name.LocalName)
                    {
                        case "video_mappings":
                            callbacks.OnSceneVideoMappings(child, sceneSettings, warnings);
                            break;

                        case "graphics":
                            // A map child also updates the lap-timing track settings and is still
                            // stored with the other graphics elements.
                            foreach (XElement element in child.Elements())
                            {
                                // Load the Map Scene Information - Track Data
                                if (string.Equals(element.Name.LocalName, "map"))
                                {
                                    LoadMapElement(element, sceneSettings);
                                }

                                // new XElement(element) makes a deep copy, so the stored element
                                // has no parent and does not change with the source tree.
                                elements.GraphicsElements.Add(new XElement(element));
                            }
                            break;
                        case "images":
                            // Replaces any images element stored by an earlier scene element
                            // rather than merging with it.
                            elements.Images = new XElement(child);
                            break;

                        case "needles":
                            elements.Needles = new XElement(child);
                            break;

                        case "fonts":
                            elements.Fonts = new XElement(child);
                            break;


                        case "layouts":
                            elements.Layouts = new XElement(child);
                            break;
                    }
                }
            }

            // Load Track Details
            static private void LoadMapElement(XElement mapElement, ISceneSettings sceneSettings)
            {
                // turn track view on
                sceneSettings.LapTimingSettings.ShowTrack = true;

                // check for child elements
                XElement trackDataElement = mapElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "_trackdata"));

                // ShowTrack has already been turned on for any map element, even one without
                // _trackdata. Country and circuit are set only when their attributes exist, so
                // absent ones keep their earlier values.
                if (trackDataElement != null)
                {
                    // set country/circuit settings
                    XAttribute countryAttribute = trackDataElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "country"));
                    if (countryAttribute != null)
                    {
                        sceneSettings.LapTimingSettings.Country = countryAttribute.Value;
                    }

                    XAttribute circuitAttribute = trackDataElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "circuit"));

                    if (circuitAttribute != null)
                    {
                        sceneSettings.LapTimingSettings.Circuit = circuitAttribute.Value;
                    }
                }
            }



            #endregion SCENE.XML
        }
    }
}
