/*
 * Builds the "vbox" section of the XML settings file from the scene settings. VBox is the entry
 * point and writes its child sections in a fixed order: general settings, lap timing, static
 * targets, geofencing, performance tests, then data controls. Each helper opens and closes its own
 * elements on the shared XmlWriter, so every helper must leave the writer back at the depth where
 * it started. Lap timing is either copied from a previously loaded element or rebuilt from the lap
 * timing settings. Data controls appear only when advanced logging is set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Racelogic.DataSource;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static partial class Save
        {
            /// <summary>
            /// Save the VBox part of the XML settings structure to the given writer
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="sceneSettings">Scene control for scene settings</param>
            /// <param name="vciBins">The list of VCI bins</param>
            private static void VBox(XmlWriter writer, ISceneSettings sceneSettings, List<VciBin> vciBins)
            {
                // Everything the helpers below write is nested inside this element, and the
                // matching WriteEndElement at the end closes it.
                writer.WriteStartElement("vbox");
                SaveVBoxSettings(writer, sceneSettings.GeneralSettings);
                // A lap timing element that was kept from a loaded file is written back as it is,
                // so any content this code does not model survives a load and save. SaveLapTiming
                // is only used when no such element exists.
                if (sceneSettings.LoadedLapTimingElement != null)
                {
                    sceneSettings.LoadedLapTimingElement.WriteTo(writer);
                }
                else
                {
                    SaveLapTiming(writer, sceneSettings.LapTimingSettings);
                }
                // Static targets and geofencing both read from the VBox part of the general
                // settings, and they are written after lap timing and before performance tests.
                SaveStaticTargets(writer, sceneSettings.GeneralSettings.VBox);
                SaveGeoFencing(writer, sceneSettings.GeneralSettings.VBox);
                SavePerformanceTests(writer, sceneSettings.PerformanceTestSettings);
                // This may write nothing at all. SaveDataControls only writes output in advanced
                // logging mode, so the "vbox" element then ends straight after performance_tests.
                SaveDataControls(writer, sceneSettings.GeneralSettings.Logging, vciBins);
                writer.WriteEndElement();
            }

            /// <summary>
            /// Save the data controls section of the XML file
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="logging">Logging settings</param>
            /// <param name="vciBins">List of VCI bins</param>
            private static void SaveDataControls(XmlWriter writer, ILoggingSettings logging, List<VciBin> vciBins)
            {
                // Both conditions must hold, otherwise no "datactrls" element is written, not even
                // an empty one. The null check also guards every AdvancedLogging call below.
                if (logging.Mode == LogModeType.Advanced && logging.AdvancedLogging != null)
                {
                    writer.WriteStartElement("datactrls");
                    writer.WriteStartElement("signals");

                    // Signal ids are handed out in call order, so start logging gets 0 and stop
                    // logging gets 1. The controls below refer to these ids through the literal
                    // "0" and "1", so reordering these two calls means changing those literals as
                    // well.
                    int id = 0;
                    // GetDataSource receives the VCI bin list so it can resolve the data source
                    // text. Null results from either call become empty attributes in
                    // SaveDataControlSignal.
                    SaveDataControlSignal(writer, id++, logging.AdvancedLogging.GetDataSource(AdvancedLoggingEvent.StartLogging, vciBins), logging.AdvancedLogging.GetEvalFunction(AdvancedLoggingEvent.StartLogging));
                    SaveDataControlSignal(writer, id++, logging.AdvancedLogging.GetDataSource(AdvancedLoggingEvent.StopLogging, vciBins), logging.AdvancedLogging.GetEvalFunction(AdvancedLoggingEvent.StopLogging));

                    writer.WriteEndElement();
                    // After "signals" is closed, a "controls" element follows with one control per
                    // signal. Each control is tied to its signal through the "signals" attribute.
                    writer.WriteStartElement("controls");

                    writer.WriteStartElement("control");
                    writer.WriteAttributeString("id", "0");
                    writer.WriteAttributeString("signals", "0");
                    writer.WriteAttributeString("chngfn", "log_start");
                    // The true period is in seconds and is turned into whole milliseconds by
                    // truncation. For example, 2.5 becomes "2500" and 0.0019 becomes "1".
                    writer.WriteAttributeString("true_ms", $"{(int)(logging.AdvancedLogging.GetTruePeriod(AdvancedLoggingEvent.StartLogging) * 1000)}");
                    writer.WriteAttributeString("false_ms", "0");
                    writer.WriteAttributeString("init_state", "false");
                    writer.WriteEndElement();

                    writer.WriteStartElement("control");
                    writer.WriteAttributeString("id", "1");
                    writer.WriteAttributeString("signals", "1");
                    writer.WriteAttributeString("chngfn", "log_stop");
                    // Same conversion as for the start control, but using the stop logging period.
                    writer.WriteAttributeString("true_ms", $"{(int)(logging.AdvancedLogging.GetTruePeriod(AdvancedLoggingEvent.StopLogging) * 1000)}");
                    writer.WriteAttributeString("false_ms", "0");
                    writer.WriteAttributeString("init_state", "false");
                    writer.WriteEndElement();



                    // The first call closes "controls" and the second closes "datactrls".
                    // "signals" was already closed above.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }

            /// <summary>
            /// Save the data control signal connections to the given writer
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="identifier">ID of control</param>
            /// <param name="dataSource">Data source to listen to</param>
            /// <param name="evalfn">Function to evaluate (or empty if not required)</param>
            private static void SaveDataControlSignal(XmlWriter writer, int identifier, string dataSource, string evalfn)
            {
                // Signal timing attributes are fixed at zero with a false initial state. The real
                // timing for each event is carried by the matching control element.
                writer.WriteStartElement("signal");
                writer.WriteAttributeString("id", identifier.ToString());
                // Null inputs are written as empty attribute values rather than leaving the
                // attribute out, so every signal has the same set of attributes.
                writer.WriteAttributeString("datasource", dataSource ?? "");
                writer.WriteAttributeString("evalfn", evalfn ?? "");
                writer.WriteAttributeString("true_ms", "0");
                writer.WriteAttributeString("false_ms", "0");
                writer.WriteAttributeString("init_state", "false");
                writer.WriteEndElement();
            }

            /// <summary>
            /// Save a gate to XML.
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="name">Gate name: "start", "finish"...</param>
            /// <param name="split">Split to save</param>
            /// <param name="gateWidth">Width of the gate, in meters</param>
            private static void SaveGate(XmlWriter writer, string name, SplitPoint split, double gateWidth)
            {
                // A missing split writes nothing. The callers rely on this when FirstOrDefault
                // finds no split of the requested type.
                if (split is not null)
                {
                    writer.WriteStartElement(name);
                    writer.WriteAttributeString("name", split.Name);
                    // The stored latitude and longitude are in minutes and are divided by 60 to
                    // get degrees. For example, 3090 minutes gives 51.5. The result is written as
                    // "(lat,lon,0)" using invariant formatting, so the decimal separator is always
                    // a dot.
                    writer.WriteAttributeString("gate_location", FormattableString.Invariant($"({(double)split.LatitudeMinutes / 60},{(double)split.LongitudeMinutes / 60},0)"));
                    // Same conversion and layout as gate_location, but taken from the split's
                    // Minus10 coordinates.
                    writer.WriteAttributeString("prev_location", FormattableString.Invariant($"({(double)split.LatitudeMinutesMinus10 / 60},{(double)split.LongitudeMinutesMinus10 / 60},0)"));

                    // Invariant culture keeps the decimal separator a dot, matching the location
                    // attributes above.
                    writer.WriteAttributeString("width", gateWidth.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("source", "scene");
                    writer.WriteEndElement();
                }
            }

            /// <summary>
            /// Save geofencing regions to the given writer
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="vBox">VBox settings</param>
            internal static void SaveGeoFencing(XmlWriter writer, VBoxSettings vBox)
            {
                // The "geofencing" element is always written. Its timeout attribute and region
                // children are only present when at least one region exists.
                writer.WriteStartElement("geofencing");
                if (vBox.GeoFencing.Regions.Count > 0)
                {
                    writer.WriteAttributeString("sats_timeout", vBox.GeoFencing.SatelliteTimeout.ToString());
                    foreach (Racelogic.FileRoutines.KmlData data in vBox.GeoFencing.Regions)
                    {
                        // There is one text entry per point in the region. An empty region
                        // produces an empty string as its content.
                        string[] coordinates = new string[data.Data.Count];
                        writer.WriteStartElement("region");
                        writer.WriteAttributeString("name", data.Name);
                        for (int i = 0; i < data.Data.Count; i++)
                        {
                            // Each point becomes "(a,b,c)" with invariant formatting. For example,
                            // points (51.5,-1.2,0) and (51.6,-1.3,0) end up as
                            // "(51.5,-1.2,0),(51.6,-1.3,0)" after the join below.
                            coordinates[i] = FormattableString.Invariant($"({(double)data.Data[i].Item1},{(double)data.Data[i].Item2},{(double)data.Data[i].Item3})");
                        }
                        // The joined coordinate list is written as the region element's text, not
                        // as an attribute.
                        writer.WriteString(String.Join(",", coordinates));
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }

            /// <summary>
            /// Save the lap timing settings to the given writer
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="lapTiming">Lap Timing settings</param>
            internal static void SaveLapTiming(XmlWriter writer, LapTimingSettings lapTiming)
            {
                // The "laptiming" element holds a "settings" block and, optionally, a "gates"
                // block.
                writer.WriteStartElement("laptiming");
                writer.WriteStartElement("settings");
                writer.WriteStartElement("_software");
                // This flag is written as the literal strings "true" or "false". The same flag
                // also decides below whether a finish gate is written and which splits are kept.
                writer.WriteAttributeString("Bravarex_use_split_as_start_line_enabled", lapTiming.UseSplitAsSecondStartLine ? "true" : "false");
                writer.WriteEndElement();
                writer.WriteStartElement("check_gates");
                // The minimum speed for gate checks is fixed at "5.00" and does not come from the
                // settings.
                writer.WriteAttributeString("min_speed_kph", "5.00");
                writer.WriteEndElement();
                writer.WriteStartElement("ignore_gates");
                // Both "start_finish" and "start" take IgnoreStartLineCount. Only "finish" uses
                // the separate finish count.
                writer.WriteAttributeString("start_finish", lapTiming.IgnoreStartLineCount.ToString());
                writer.WriteAttributeString("start", lapTiming.IgnoreStartLineCount.ToString());
                writer.WriteAttributeString("finish", lapTiming.IgnoreFinishLineCount.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("period_ms");
                // The static and beacon periods are fixed values, in milliseconds judging by the
                // element name.
                writer.WriteAttributeString("static", "5000");
                writer.WriteAttributeString("beacon", "1000");
                writer.WriteEndElement();
                writer.WriteStartElement("gates_ctrl");
                // The mode string from the settings is written exactly as stored.
                writer.WriteAttributeString("mode", lapTiming.Mode);
                writer.WriteAttributeString("action", "normal");
                writer.WriteEndElement();
                writer.WriteEndElement();

                // Without any splits, the "gates" element is left out and "laptiming" holds only
                // "settings".
                if (lapTiming.Splits != null && lapTiming.Splits.Count > 0)
                {
                    writer.WriteStartElement("gates");
                    if (lapTiming.UseMultipleStartFinishLines)
                    {
                        writer.WriteAttributeString("altstartfinish", "all");
                    }
                    // The first Start split becomes the "start" gate when the start line is
                    // start-only, otherwise the "start_finish" gate. If there is no Start split,
                    // nothing is written for it.
                    SaveGate(writer, lapTiming.IsStartFinishStartOnly ? "start" : "start_finish", lapTiming.Splits.FirstOrDefault(s => s.Type == SplitType.Start), lapTiming.GateWidthMetres);
                    // When a split acts as the second start line, no finish gate is written.
                    if (!lapTiming.UseSplitAsSecondStartLine)
                    {
                        SaveGate(writer, "finish", lapTiming.Splits.FirstOrDefault(s => s.Type == SplitType.Finish), lapTiming.GateWidthMetres);
                    }
                    // Normally every SplitTime split becomes a "split" gate, in list order. When a
                    // split is used as the second start line, only the split that is the same
                    // object as SecondStartLine is kept, because ReferenceEquals compares
                    // identity, not values.
                    foreach (var split in lapTiming.Splits.Where(s => s.Type == SplitType.SplitTime && (!lapTiming.UseSplitAsSecondStartLine || ReferenceEquals(s, lapTiming.SecondStartLine))))
                    {
                        SaveGate(writer, "split", split, lapTiming.GateWidthMetres);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            /// <summary>
            /// Save the performance tests to the given writer
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="performanceTests">Performance tests to save</param>
            private static void SavePerformanceTests(XmlWriter writer, IPerformanceTestSettings performanceTests)
            {
                // The "performance_tests" element is always written. The reset delay and the test
                // children appear only when there is at least one test.
                writer.WriteStartElement("performance_tests");
                if (performanceTests.Tests.Count > 0)
                {
                    writer.WriteAttributeString("reset_delay_ms", performanceTests.EndOfTestDelayMilliseconds.ToString());

                    for (int i = 0; i < performanceTests.Tests.Count; i++)
                    {
                        writer.WriteStartElement("test");
                        // Test ids are the list positions, so they start at 0 and have no gaps.
                        writer.WriteAttributeString("id", i.ToString());
                        writer.WriteAttributeString("type", performanceTests.Tests[i].TestTypeAsString);
                        writer.WriteAttributeString("start_kph", performanceTests.Tests[i].StartSpeedKmh.ToString("0.00"));
                        // NaN marks a test without a mid speed, and in that case "mid_kph" is left
                        // out.
                        if (!Double.IsNaN(performanceTests.Tests[i].MidSpeedKmh))
                        {
                            writer.WriteAttributeString("mid_kph", performanceTests.Tests[i].MidSpeedKmh.ToString("0.00"));
                        }

                        // Distance tests of type "accel_dist" store their end value as "end_m",
                        // and all other types use "end_kph". double.MaxValue is written with plain
                        // ToString, which keeps it in short exponent form. Any other value is
                        // rounded to two decimals, for example 100 becomes "100.00".
                        writer.WriteAttributeString((String.Equals("accel_dist", performanceTests.Tests[i].TestTypeAsString)) ? "end_m" : "end_kph",
                                                    (performanceTests.Tests[i].EndOfTestValue == double.MaxValue) ? performanceTests.Tests[i].EndOfTestValue.ToString() : performanceTests.Tests[i].EndOfTestValue.ToString("0.00"));
                        writer.WriteAttributeString("rollout", performanceTests.Tests[i].UseOneFootRollout ? "true" : "false");
                        writer.WriteAttributeString("beep_eot", performanceTests.Tests[i].BeepAtEndOfTest ? "true" : "false");
                        // The unit settings are written with their ToString text.
                        writer.WriteAttributeString("_speedunits", performanceTests.Tests[i].SpeedUnits.ToString());
                        writer.WriteAttributeString("_distanceunits", performanceTests.Tests[i].DistanceUnits.ToString());
                        writer.WriteEndElement();

                    }
                }
                writer.WriteEndElement();

            }

            /// <summary>
            /// Save the static targets to the given writer
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="vBox">VBox settings</param>
            private static void SaveStaticTargets(XmlWriter writer, VBoxSettings vBox)
            {
                writer.WriteStartElement("static_targets");

                // A target is written only when it is both enabled and valid. Otherwise
                // "static_targets" is written empty.
                if (vBox.IsStaticTargetEnabled && vBox.StaticTarget.IsValid)
                {
                    // The reference location and the single target "target_0" are written with the
                    // same latitude, longitude and elevation, using invariant formatting.
                    writer.WriteAttributeString("reference_location", FormattableString.Invariant($"({vBox.StaticTarget.LatitudeDegrees},{vBox.StaticTarget.LongitudeDegrees},{vBox.StaticTarget.ElevationMetres})"));
                    writer.WriteStartElement("target");
                    writer.WriteAttributeString("name", "target_0");
                    writer.WriteAttributeString("location", FormattableString.Invariant($"({vBox.StaticTarget.LatitudeDegrees},{vBox.StaticTarget.LongitudeDegrees},{vBox.StaticTarget.ElevationMetres})"));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            /// <summary>
            /// Save the VBox settings to the given writer
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="generalSettings">General settings</param>
            private static void SaveVBoxSettings(XmlWriter writer, GeneralSettings generalSettings)
            {
                // This "settings" element is the first child of "vbox" and is closed at the end of
                // this method.
                writer.WriteStartElement("settings");
                // Save the minimum speeds section
                writer.WriteStartElement("min_speeds_kph");
                // VBox is set at 0.5 to replicate VC4 series behaviour
                writer.WriteAttributeString("vbox", "0.50");
                // The heading lock speed is written with two decimals, for example 2.5 becomes
                // "2.50".
                writer.WriteAttributeString("heading", generalSettings.Gnss.HeadingLockSpeed.ToString("0.00"));
                writer.WriteEndElement();

                // Save the notify speeds section
                writer.WriteStartElement("notify_speeds");
                // Only one notify speed is written, at index 0. It is built from the minimum log
                // speed and its hysteresis.
                writer.WriteStartElement("speed");
                writer.WriteAttributeString("index", "0");
                writer.WriteAttributeString("speed_kph", generalSettings.Logging.MinimumLogSpeed.ValueKph.ToString("0.00"));
                writer.WriteAttributeString("hysteresis", generalSettings.Logging.MinimumLogSpeed.Hysteresis.ToString("0.00"));
                writer.WriteEndElement();
                writer.WriteEndElement();

                // Save the smoothing
                writer.WriteStartElement("smooth_levels");
                // The four smoothing levels are written with their default ToString text.
                writer.WriteAttributeString("speed", generalSettings.VBox.SmoothingSpeed.ToString());
                writer.WriteAttributeString("latacc", generalSettings.VBox.SmoothingLateralAcceleration.ToString());
                writer.WriteAttributeString("lngacc", generalSettings.VBox.SmoothingLongitudinalAcceleration.ToString());
                writer.WriteAttributeString("turn_radius", generalSettings.VBox.SmoothingRadiusOfTurn.ToString());
                writer.WriteEndElement();

                writer.WriteStartElement("times");
                // The offset is the time zone's base UTC offset in seconds, plus 3600 when
                // daylight saving is set. For example, a +1 hour zone with daylight saving gives
                // 3600 + 3600 = 7200.
                writer.WriteAttributeString("utc_local_offset_s", (generalSettings.Logging.TimeZone.BaseUtcOffset.TotalSeconds + (generalSettings.Logging.IsDaylightSavingTime ? 3600 : 0)).ToString());
                // The time zone id and the daylight saving flag are also written as their own
                // attributes.
                writer.WriteAttributeString("_timezone", generalSettings.Logging.TimeZone.Id);
                writer.WriteAttributeString("_isdaylightsaving", generalSettings.Logging.IsDaylightSavingTime.ToString());

                writer.WriteEndElement();

                writer.WriteStartElement("periods");
                // ZenveTec allows this time period to be configurable.
                writer.WriteAttributeString("tmov_reset", (generalSettings.MinimumStationaryTimeBeforeResetSeconds * 1000u).ToString());
                writer.WriteEndElement();

                // Closes the "settings" element opened at the start of this method.
                writer.WriteEndElement();
            }
        }
    }
}
