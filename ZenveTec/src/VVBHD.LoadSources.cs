/*
 * Turns the data-source strings stored in a loaded file into ParameterProperties objects for scene
 * elements, and builds colour block elements from their XML. LoadDataSource splits a source at its
 * first dot and uses the prefix to pick a loader for that family, passing the rest of the string
 * with the prefix and dot removed. Each loader resolves the text against settings held in the WPF
 * application resources: CAN, OBD, maths channel, general (geofencing) and performance test
 * settings. Unless IsSceneLoad is set, a source written in a form the selected product cannot use
 * is recorded in CrossProductNotices and returned as a placeholder with a null Parameter. Also
 * only outside scene load, the OBD and maths loaders may add missing signals or equations to those
 * shared settings. A source that no family loader accepts is finally tried as an
 * HdLiteParameterSourceType name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenveTec.Settings;
using System.Xml.Linq;
using Racelogic.Core;


namespace ZenveTec
{
    /// <summary>
    /// The class responsible for managing the load and save of the <see cref="VVBHD"/> file
    /// </summary>
    internal static partial class VVBHD
    {
        /// <summary>
        /// Load a colour block element
        /// </summary>
        /// <param name="sceneElements">the list of scene elements</param>
        /// <param name="elementsInScene">the list of string of element names in the scene</param>
        /// <param name="colourBlock">the colour block xml element</param>
        /// <param name="name">the name of the element</param>
        /// <param name="location">the location of the element</param>
        /// <param name="backgroundImage">the element background image</param>
        /// <param name="group">the group xml attribute</param>
        /// <param name="binsList">the bin data list</param>
        private static void LoadColourBlock(List<Element> sceneElements, List<string> elementsInScene, XElement colourBlock, string name, System.Windows.Point location, string backgroundImage,
                                            XAttribute group, List<VciBin> binsList)
        {
            // overwrite location if the element has a screen position
            foreach (XAttribute attrib in colourBlock.Attributes())
            {
                // The attribute name is compared exactly, including case. The first "_screen_pos"
                // attribute found replaces the location passed in, and the loop stops there.
                if (string.Equals(attrib.Name.LocalName, "_screen_pos"))
                {
                    location = Helper.ParseLocation(attrib.Value);
                    break;
                }
            }

            // Yields null when the block has no stored PID attribute. The value is handed to
            // Initialise unchanged, together with the parsed colour block values.
            string storedObdPid = ReadObdPid(colourBlock);
            ZenveTec.Settings.FileRoutines.Load.LoadColourBlockResult result = ZenveTec.Settings.FileRoutines.Load.ParseColourBlock(colourBlock);

            // GetElement is asked for a ColourBlock type, so the cast here expects it to return a
            // ColourBlockElement for that type.
            ColourBlockElement element = (ColourBlockElement)GetElement(ElementType.ColourBlock, name, sceneElements, elementsInScene);
            // The range minimum and maximum are wrapped into one MinMax. Every other parsed value
            // goes straight from the ParseColourBlock result into Initialise.
            element.Initialise(location, result.IsTransparent, backgroundImage, group, new MinMax(result.RangeMinimum, result.RangeMaximum),
                               result.Stop1Value, result.Stop2Value, result.StartColour, result.Stop1Colour, result.Stop2Colour,
                               result.EndColour, result.AutoCalculateStopValues, result.DataSource, binsList, result.Size, storedObdPid);

        }

        /// <summary>
        /// Reads the number between the first '[' and the first ']' in the value. It returns true
        /// only when that number fits in a byte and is a valid index into the ObdSettings signal
        /// list. For example, "channel[3]" with five signals sets index to 3 and returns true,
        /// while the same text with three signals returns false.
        /// </summary>
        private static bool GetObdChannelIndex(string value, out byte index)
        {
            // look up index of obd data channel
            bool channelFound = false;
            index = 0;
            var obdSettings = (ObdSettings)System.Windows.Application.Current.Resources["ObdSettings"];
            // The substring length is the position of ']' minus the position just after '['. For
            // "channel[12]" that is 10 - 8 = 2 characters, which gives "12".
            if (byte.TryParse(value.Substring(value.IndexOf('[') + 1, value.IndexOf(']') - (value.IndexOf('[') + 1)), out index) &&
                obdSettings.Signals.Count > index)
                channelFound = true;

            return channelFound;
        }

        /// <summary>
        /// Load the element parameter
        /// </summary>
        /// <param name="source">the element parameter source</param>
        /// <param name="elementType">the element type</param>
        /// <param name="binsList">the collection of bin data</param>
        /// <returns>the parameter properties object</returns>
        internal static ParameterProperties LoadDataSource(string         source,
                                                           ElementType    elementType,
                                                           List<VciBin>   binsList,
                                                           string         obdPid = null)
        {
            // Stays null when the source is empty, has no dot, or has an unrecognised prefix. It
            // also stays null when the chosen loader returns null; in each case the HdLite
            // fallback below gets a try.
            ParameterProperties parameterProperties = null;

            // must contain a dot
            if (!string.IsNullOrEmpty(source) && source.Contains('.'))
            {
                // split the string where first dot is found
                string sourceType = source.Substring(0, source.IndexOf('.'));

                // surface a notice for data sources in a format this product cannot resolve
                if (!IsSceneLoad)
                {
                    // Only "can" and "maths" sources are checked for the foreign CAN form, and
                    // this check runs before the OBD one. A maths source holding both foreign
                    // forms therefore gets only the CAN notice.
                    if ((string.Equals(sourceType, "can") || string.Equals(sourceType, "maths")) && ContainsForeignCanFormat(source))
                    {
                        // The notice names every distinct channel(...) name in the source, joined
                        // with commas by ExtractCanChannelNames.
                        CrossProductNotices.Add(string.Format(Properties.Resources.CrossProductCanDataSourceItem, ExtractCanChannelNames(source)));
                        // The placeholder keeps the source family but has no Parameter. The early
                        // return skips the family loaders below, so nothing is looked up or added
                        // to the settings for this source.
                        parameterProperties = new ParameterProperties(elementType);
                        parameterProperties.ParameterSource = string.Equals(sourceType, "can")
                            ? ParameterSourceType.Can
                            : ParameterSourceType.MathsChannel;
                        parameterProperties.Parameter = null;
                        return parameterProperties;
                    }

                    // On HD1, an "obd" or "maths" source that uses the obd.channel[N] form cannot
                    // be resolved. It gets the generic OBD notice instead of a lookup.
                    if ((string.Equals(sourceType, "obd") || string.Equals(sourceType, "maths")) && IsUnresolvableObdReference(source))
                    {
                        CrossProductNotices.Add(Properties.Resources.CrossProductObdDataSourceItem);
                        parameterProperties = new ParameterProperties(elementType);
                        parameterProperties.ParameterSource = string.Equals(sourceType, "obd")
                            ? ParameterSourceType.Obd
                            : ParameterSourceType.MathsChannel;
                        parameterProperties.Parameter = null;
                        return parameterProperties;
                    }
                }

                // Each case removes the prefix plus its dot before calling the loader. For
                // example, "vbox.speed" has 5 characters removed and becomes "speed". A prefix not
                // listed here leaves parameterProperties null.
                switch (sourceType)
                {
                    // Removes "can." (4 characters). LoadCanSource always returns an object, so a
                    // CAN source never reaches the HdLite fallback.
                    case "can": { parameterProperties = LoadCanSource(source.Remove(0, 4), elementType, binsList); break; }
                    case "hrm":
                        {
                            // With the device form, the single character at position 11 is the
                            // device index. Removing the first 14 characters drops
                            // "hrm.device[N]." as a whole: "hrm.device[0].rate" gives index 0 and
                            // "rate". The index is read as one digit only.
                            if (source.StartsWith("hrm.device["))
                                parameterProperties = LoadHeartRateMonitorSource(Convert.ToInt32(source.Substring(11, 1)), source.Remove(0, 14), elementType);
                            else
                                parameterProperties = LoadHeartRateMonitorSource(0, source.Remove(0, 4), elementType);

                            break;
                        }
                    case "laptiming":
                        { parameterProperties = LoadLapTimingSource(source.Remove(0, 10), elementType); break; }
                    case "lapresult":
                        { parameterProperties = LoadLapTimingSource(source.Remove(0, 10), elementType); break; }
                    case "lapresults":
                        { parameterProperties = LoadLapTimingSource(source.Remove(0, 11), elementType); break; }
                    case "obd": { parameterProperties = LoadObdSource(source.Remove(0, 4), elementType, obdPid); break; }
                    case "perfdata":
                        { parameterProperties = LoadPerformanceTestSource(source.Remove(0, 9), elementType); break; }
                    case "perfresults":
                        { parameterProperties = LoadPerformanceTestSource(source.Remove(0, 12), elementType); break; }
                    case "system":
                        { parameterProperties = LoadSystemSource(source.Remove(0, 7), elementType); break; }
                    // Both "vbox." and "gnss." are 5 characters long, so the same Remove count
                    // works for either prefix.
                    case "vbox":
                    case "gnss":
                        { parameterProperties = LoadVboxSource(source.Remove(0, 5), elementType); break; }
                    case "maths": { parameterProperties = LoadMathsSource(source.Remove(0, 6), elementType); break; }
                    case "staticinfo": { parameterProperties = LoadStaticInfoSource(source.Remove(0, 11), elementType); break; }
                    case "static_targets": { parameterProperties = LoadStaticTargetSource(source.Remove(0, 15), elementType); break; }
                    case "oled": { parameterProperties = LoadOledSource(source.Remove(0, 5), elementType); break; }
                    // Media sources use the system source loader, with "media." (6 characters)
                    // removed.
                    case "media": { parameterProperties = LoadSystemSource(source.Remove(0, 6), elementType); break; }
                    case "geofencing": { parameterProperties = LoadGeoFencingSource(source.Remove(0, 11), elementType); break; }
                }
            }

            // try to parse the remaining data source as an hd-lite parameter source type
            if (parameterProperties == null && Enum.TryParse(source, out HdLiteParameterSourceType hdLiteSourceType))
            {
                // Enum.TryParse gets the whole source, not just the text after a dot. This lets a
                // plain enum name with no prefix resolve as an HdLite parameter, and also catches
                // sources that a family loader such as LoadLapTimingSource turned down with null.
                parameterProperties = new ParameterProperties(elementType) { ParameterSource = ParameterSourceType.HdLite, Parameter = hdLiteSourceType };
            }

            // May be null; callers receive null when no loader and no HdLite name matched.
            return parameterProperties;
        }

        /// <summary>
        /// A plain substring test on the full source, so a maths expression holding the foreign CAN
        /// form anywhere inside it also counts as foreign.
        /// </summary>
        internal static bool ContainsForeignCanFormat(string source)
        {
            // Outside HD1 the native CAN format is "can.bin[...]", so "can.channel(...)" is foreign.
            if (UserSettings.SelectedProduct != ProductType.HD1)
                return source.Contains("can.channel(");

            // On HD1 the logic is reversed: "can.bin[...]" is the foreign format.
            return source.Contains("can.bin[");
        }

        /// <summary>
        /// On HD1 any obd.channel[N] reference is treated as unresolvable.
        /// </summary>
        internal static bool IsUnresolvableObdReference(string source)
        {
            // Always false on any product other than HD1, so the OBD notice path in LoadDataSource
            // is reached only on HD1.
            return UserSettings.SelectedProduct == ProductType.HD1 &&
                   source.Contains("obd.channel[");
        }

        /// <summary>
        /// Collects the text inside each "channel(...)" occurrence, keeping the first-seen order
        /// and dropping repeats. For example, "channel(A)+channel(B)*channel(A)" gives "A, B".
        /// </summary>
        internal static string ExtractCanChannelNames(string source)
        {
            var names = new List<string>();
            int start = 0;
            // The search restarts from the position after the last match. The ordinal comparison
            // keeps the match independent of the current culture.
            while ((start = source.IndexOf("channel(", start, StringComparison.Ordinal)) >= 0)
            {
                start += "channel(".Length;
                int end = source.IndexOf(')', start);
                // A "channel(" with no closing ')' after it ends the scan; the names found so far
                // are still returned.
                if (end < 0)
                    break;
                string name = source.Substring(start, end - start);
                if (!names.Contains(name))
                    names.Add(name);
            }
            // Yields an empty string when the source contains no "channel(" text.
            return string.Join(", ", names);
        }

        /// <summary>
        /// Load a can source
        /// </summary>
        /// <param name="source">the source value</param>
        /// <param name="elementType">the element type</param>
        /// <param name="binsList">the collection of bin data</param>
        /// <returns>the new parameter properties object</returns>
        private static ParameterProperties LoadCanSource(string source, ElementType elementType, List<VciBin> binsList)
        {
            // Starts with no ParameterSource or Parameter set. Every path that fails to resolve
            // returns this object unchanged rather than null.
            ParameterProperties newParameterProperties = new ParameterProperties(elementType);
            if (UserSettings.SelectedProduct == ProductType.HD1)
            {
                // On HD1 a CAN reference is matched by signal name alone. Bus 1 is
                // searched first, then bus 2, so a name on both buses resolves to bus 1.
                if (source.StartsWith("channel(") && source.EndsWith(")"))
                {
                    // Splitting "channel(RPM)" on '(' and ')' gives "channel", "RPM" and an empty
                    // string, so element 1 is the signal name.
                    string requiredSignalName = source.Split(new char[] { '(', ')' })[1];
                    // Matches the name exactly, and takes the first bus 1 signal with that name.
                    Settings.CanSignal requiredCanSignal = ((CanSettings)System.Windows.Application.Current.Resources["CanSettings"]).Signals.FirstOrDefault(x => x.Name == requiredSignalName);

                    if (requiredCanSignal != null)
                    {
                        newParameterProperties.ParameterSource = ParameterSourceType.Can;
                        newParameterProperties.Parameter = requiredCanSignal;
                    }
                    else
                    {
                        // The bus 2 list is tried only after bus 1 has no match. A hit there is
                        // marked CanBus2 so that later code can tell which bus's settings hold the
                        // signal.
                        requiredCanSignal = ((CanSettings)System.Windows.Application.Current.Resources["CanSettings2"]).Signals.FirstOrDefault(x => x.Name == requiredSignalName);
                        if (requiredCanSignal != null)
                        {
                            newParameterProperties.ParameterSource = ParameterSourceType.CanBus2;
                            newParameterProperties.Parameter = requiredCanSignal;
                        }
                    }
                }
            }
            else
            {
                // Outside HD1 the expected form is bin[N].channel(Name), where N indexes binsList.
                // Any other form leaves the properties unresolved.
                if (source.StartsWith("bin["))
                {
                    // "bin[2].channel(RPM)" becomes "2].channel(RPM)", which splits on "]." into
                    // "2" and "channel(RPM)". Any other number of parts is ignored.
                    string[] endText = source.Remove(0, 4).Split(new[] { "].", }, StringSplitOptions.RemoveEmptyEntries);
                    if (endText.Length == 2)
                    {
                        // binsList.Count > binId also holds for -1. That lets the -1 case reach
                        // the else-if below, which marks the source as CAN with no signal.
                        if (int.TryParse(endText[0], out int binId) && binsList.Count > binId &&
                            endText[1].StartsWith("channel(") && endText[1].EndsWith(")"))
                        {
                            // Drops the trailing ')' and then the 8-character "channel(" prefix,
                            // so "channel(RPM)" becomes "RPM".
                            endText[1] = endText[1].Remove(endText[1].Length - 1).Remove(0, 8);
                            if (binId >= 0 && binId < binsList.Count)
                            {
                                // 0xFFFFFFFF >> 1 is 0x7FFFFFFF, and its complement is 0x80000000.
                                // The bin is extended when its top bit is set. For example, an
                                // identifier of 0x80000123 is extended with a bare id of 0x123,
                                // while 0x123 is standard.
                                bool isExtended = (binsList[binId].Identifier & ~(0xFFFFFFFF >> 1)) == ~(0xFFFFFFFF >> 1);
                                // The flag bit is masked off so the id compares directly with
                                // the signal's Identifier, which holds the bare identifier without the flag.
                                uint id = ((uint) binsList[binId].Identifier & (0xFFFFFFFF >> 1));

                                // look up the id and channel
                                CanSettings canSettings = ((CanSettings)System.Windows.Application.Current.Resources["CanSettings"]);
                                ParameterSourceType parameterSourceType = ParameterSourceType.Can;

                                // This test is always false here, because the enclosing branch
                                // runs only when the product is not HD1, so the bus 1 to
                                // CanBus2 switch never happens on this path.
                                if (UserSettings.SelectedProduct == ProductType.HD1)
                                {
                                    if (binsList[binId].Bus == 1)
                                    {
                                        canSettings = ((CanSettings)System.Windows.Application.Current.Resources["CanSettings2"]);
                                        parameterSourceType = ParameterSourceType.CanBus2;
                                    }
                                }

                                // A signal matches when its SourceFile contains the channel name
                                // and both its extended flag and its bare identifier equal the
                                // bin's. SourceFile uses Contains, so a name that is part of a
                                // longer SourceFile also matches. The break below means only the
                                // first match is used.
                                foreach (Settings.CanSignal item in canSettings.Signals.Where(canBus => !string.IsNullOrWhiteSpace(canBus.SourceFile) &&
                                                                                               canBus.SourceFile.Contains(endText[1]) &&
                                                                                               isExtended == canBus.Signal.IsExtended &&
                                                                                               id == (uint) canBus.Signal.Identifier))
                                {
                                    // parameterSourceType is still Can here, because the bus 2
                                    // switch above does not happen on this path.
                                    newParameterProperties.ParameterSource = parameterSourceType;
                                    newParameterProperties.Parameter = item;

                                    // A SourceFile of the form "Manufacturer->Model" ties the
                                    // signal to an entry in the vehicle database. Here it is used
                                    // to restore that database's selection.
                                    if (item.SourceFile.Contains("->"))
                                    {
                                        // Reusing endText is safe here, because the channel name
                                        // in it is no longer needed after the Where filter above
                                        // has been run by the foreach.
                                        endText = item.SourceFile.Split(new[] { "->" }, StringSplitOptions.None);
                                        if (endText.Length == 2)
                                        {
                                            // The manufacturer and model are selected only when
                                            // that model really lists a signal with this signal's
                                            // name. The nested filters find that signal; a
                                            // SourceFile with an unknown manufacturer or model
                                            // changes nothing.
                                            foreach (Racelogic.CanPackage.Manufacturer manufacturerLookup in canSettings.VehicleDataBase.Data.Manufacturers.Where(man => string.Equals(man.Name, endText[0])))
                                            {
                                                foreach (Racelogic.CanPackage.Model modelLookup in manufacturerLookup.Models.Where(model => string.Equals(model.Name, endText[1])))
                                                {
                                                    foreach (Racelogic.CanPackage.Signal signalLookup in modelLookup.Signals.Where(sig => string.Equals(sig.Name, item.Name)))
                                                    {
                                                        // These assignments change the selection in the
                                                        // shared CanSettings resource, not only in the
                                                        // returned properties.
                                                        canSettings.VehicleDataBase.SelectedManufacturer = manufacturerLookup;
                                                        canSettings.VehicleDataBase.SelectedModel = modelLookup;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Stops after the first matching signal, even when more
                                    // signals in the settings would also match.
                                    break;
                                }
                            }
                            else if (binId == -1)
                            {
                                // Bin index -1 gives a CAN source with no signal chosen. Any other
                                // negative index matches neither branch and leaves the properties
                                // empty.
                                newParameterProperties.ParameterSource = ParameterSourceType.Can;
                                newParameterProperties.Parameter = null;
                            }
                        }
                    }
                }
            }

            return newParameterProperties;
        }

        /// <summary>
        /// Load a heart rate monitor source
        /// </summary>
        /// <param name="index">the heart rate monitor index</param>
        /// <param name="source">the source value</param>
        /// <param name="elementType">the element type</param>
        /// <returns>the new parameter properties object</returns>
        private static ParameterProperties LoadHeartRateMonitorSource(int index, string source, ElementType elementType)
        {
            // currently we only support 1 hrm
            if (index == 0)
            {
                // The source type is set before the name is checked, so an unknown name still
                // returns a HeartRateMonitor source, with Parameter left unset.
                ParameterProperties newParameterProperties = new ParameterProperties(elementType) { ParameterSource = ParameterSourceType.HeartRateMonitor };
                // Only the text before the first space is the parameter name; anything after a
                // space is ignored here.
                switch (source.Split(new char[] { ' ' })[0])
                {
                    case "rate": { newParameterProperties.Parameter = HeartRateMonitorParameterSourceType.BeatsPerMinute; break; }
                    case "energy": { newParameterProperties.Parameter = HeartRateMonitorParameterSourceType.EnergyUsedJoules; break; }
                    case "flags": { newParameterProperties.Parameter = HeartRateMonitorParameterSourceType.Flags; break; }
                    // An unknown name is reported through the LoadUserNotification resource and
                    // loading goes on.
                    default: { ((ILoadUserNotification)System.Windows.Application.Current.Resources["LoadUserNotification"]).Show("LoadHeartRateMonitorSource - parameter not handled.", null); break; }
                }

                return newParameterProperties;
            }

            // Any device index other than 0 throws, and the exception is not caught in this
            // method.
            throw new NotImplementedException("LoadHeartRateMonitorSource only supports 1 hrm.");
        }

        /// <summary>
        /// Load a geofencing source
        /// </summary>
        /// <param name="source">the source value</param>
        /// <param name="elementType">the element type</param>
        /// <returns>the new parameter properties object</returns>
        private static ParameterProperties LoadGeoFencingSource(string source,
                                                                ElementType elementType)
        {
            // Returned without a source type when no regions are defined or when the parameter
            // text cannot be resolved.
            ParameterProperties newParameterProperties = new ParameterProperties(elementType);
            // Region names and the region count come from the shared GeneralSettings resource, so
            // regions must already be loaded before data sources that refer to them.
            GeneralSettings generalSettings = ((GeneralSettings)System.Windows.Application.Current.Resources["GeneralSettings"]);

            // must have defined regions!
            if (generalSettings.VBox.GeoFencing.Regions.Count > 0)
            {
                string parameter = "";
                // Only the first space-separated token is examined.
                string[] splitSource = source.Split(new char[] { ' ' });
                if (splitSource[0] == "timestamp")
                {
                    // For the timestamp case, Parameter holds the localised display string rather
                    // than an enum value.
                    parameter = GeoFencingSourceType.Timestamp.LocalisedString();
                }
                // must start with region
                else if (splitSource[0].StartsWith("region"))
                {
                    // need to find region id
                    string id = splitSource[0].Remove(0, splitSource[0].IndexOf('[') + 1);
                    // For "region[1].state", the text after '[' is "1].state", and cutting it at
                    // ']' leaves "1".
                    id = id.Substring(0, id.IndexOf(']'));

                    // The region index must parse and be below the region count. The region's name
                    // is then formatted into the localised status or period text.
                    if (int.TryParse(id, out int regionIndex) && generalSettings.VBox.GeoFencing.Regions.Count > regionIndex)
                    {
                        if (splitSource[0].EndsWith(".state"))
                            parameter = string.Format(GeoFencingSourceType.Status.LocalisedString(), generalSettings.VBox.GeoFencing.Regions[regionIndex].Name);
                        else if (splitSource[0].EndsWith(".period_ms"))
                            parameter = string.Format(GeoFencingSourceType.Period.LocalisedString(), generalSettings.VBox.GeoFencing.Regions[regionIndex].Name);
                    }
                }

                // An unknown suffix or an out-of-range region leaves parameter empty, so the
                // source type is not set.
                if (!string.IsNullOrEmpty(parameter))
                {
                    newParameterProperties.ParameterSource = ParameterSourceType.GeoFencing;
                    newParameterProperties.Parameter = parameter;
                }
            }

            return newParameterProperties;
        }

        /// <summary>
        /// Load a lap timing source
        /// </summary>
        /// <param name="source">the source value</param>
        /// <param name="elementType">the element type</param>
        /// <returns>the new parameter properties object</returns>
        private static ParameterProperties LoadLapTimingSource(string source, ElementType elementType)
        {
            // Only the first space-separated token selects the lap timing value. The full string,
            // including any text after the space, goes to the unit helpers.
            ParameterProperties newParameterProperties = new ParameterProperties(elementType) { ParameterSource = ParameterSourceType.LapTiming };
            switch (source.Split(new char[] { ' ' })[0])
            {
                case "lap.best.lap_number": { newParameterProperties.Parameter = LapTimingParameterSourceType.BestLap; break; }
                case "lap.session_best.lap_number": { newParameterProperties.Parameter = LapTimingParameterSourceType.BestLapMediaReset; break; }
                case "lap_number": { newParameterProperties.Parameter = LapTimingParameterSourceType.CurrentLap; break; }
                case "session_lap_number": { newParameterProperties.Parameter = LapTimingParameterSourceType.CurrentLapMediaReset; break; }
                case "lap_time_ms": { newParameterProperties.Parameter = LapTimingParameterSourceType.CurrentLapTime; break; }
                case "lap.previous.lap_number": { newParameterProperties.Parameter = LapTimingParameterSourceType.CompletedLaps; break; }
                case "lap.previous.lap_time_ms": { newParameterProperties.Parameter = LapTimingParameterSourceType.LastLapTime; break; }
                case "lap.best.lap_time_ms": { newParameterProperties.Parameter = LapTimingParameterSourceType.BestLapTime; break; }
                case "lap.session_best.lap_time_ms": { newParameterProperties.Parameter = LapTimingParameterSourceType.BestLapTimeMediaReset; break; }
                case "split_number": { newParameterProperties.Parameter = LapTimingParameterSourceType.CurrentSplit; break; }
                case "split_time_ms": { newParameterProperties.Parameter = LapTimingParameterSourceType.CurrentSplitTime; break; }
                // Each split-time value is accepted in both a dotted and an underscored spelling,
                // and both spellings map to the same enum value.
                case "splits.current.previous_time_ms":
                case "splits.current_previous_time_ms": { newParameterProperties.Parameter = LapTimingParameterSourceType.CurrentSplitLastSplitTime; break; }
                case "splits.current.best_time_ms":
                case "splits.current_best_time_ms": { newParameterProperties.Parameter = LapTimingParameterSourceType.CurrentSplitBestSplitTime; break; }
                case "splits.previous.previous_time_ms":
                case "splits.previous_previous_time_ms": { newParameterProperties.Parameter = LapTimingParameterSourceType.LastSplitLastSplitTime; break; }
                case "splits.previous.best_time_ms":
                case "splits.previous_best_time_ms": { newParameterProperties.Parameter = LapTimingParameterSourceType.LastSplitBestSplitTime; break; }
                case "splits.previous.min_speed_mps":
                // Speed and distance values also record their display units, which are read from
                // the whole source string.
                case "splits.previous_min_speed_mps": { newParameterProperties.Parameter = LapTimingParameterSourceType.LastSplitMinimumSpeed; newParameterProperties.SpeedUnits = GetSpeedUnits(source); break; }
                case "splits.previous.max_speed_mps":
                case "splits.previous_max_speed_mps": { newParameterProperties.Parameter = LapTimingParameterSourceType.LastSplitMaximumSpeed; newParameterProperties.SpeedUnits = GetSpeedUnits(source); break; }
                case "splits.previous.avg_speed_mps":
                case "splits.previous_avg_speed_mps": { newParameterProperties.Parameter = LapTimingParameterSourceType.LastSplitAverageSpeed; newParameterProperties.SpeedUnits = GetSpeedUnits(source); break; }
                case "lap_distance_m": { newParameterProperties.Parameter = LapTimingParameterSourceType.CurrentLapDistance; newParameterProperties.DistanceUnits = GetDistanceUnits(source); break; }
                case "split_distance_m": { newParameterProperties.Parameter = LapTimingParameterSourceType.CurrentSplitDistance; newParameterProperties.DistanceUnits = GetDistanceUnits(source); break; }
                // Returning null here lets LoadDataSource try the source as an HdLite name
                // instead.
                default: { newParameterProperties = null; break; }
            }

            return newParameterProperties;
        }

        /// <summary>
        /// Load a maths source
        /// </summary>
        /// <param name="source">the source value</param>
        /// <param name="elementType">the element type</param>
        /// <returns>the new parameter properties object</returns>
        private static ParameterProperties LoadMathsSource(string source, ElementType elementType)
        {
            // Equations found or added here live in the shared MathsChannelSettings resource, so
            // later loads in the same session can match them.
            var mathsChannels = (MathsChannelSettings)System.Windows.Application.Current.Resources["MathsChannelSettings"];
            ParameterProperties newParameterProperties = new ParameterProperties(elementType);

            // The expression is normalised by Helper.GetMathsEquation before any comparison.
            // Matching against existing equations is exact string equality on that result.
            source = Helper.GetMathsEquation(source);

            // Assume numbers are using . as decimal point, then modify them if our separator is different
            if (!string.Equals(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "."))
            {
                // Every '.' in the expression is replaced, not only those inside numbers. For
                // example, with a ',' separator, "1.5*[A]" becomes "1,5*[A]".
                source = source.Replace('.', System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]);
            }

            bool alreadyExists = false;
            // The first existing equation with an identical expression is reused, so loading the
            // same source twice does not add a duplicate.
            foreach (MathsChannelEquation item in mathsChannels.Equations.Where(eq => string.Equals(eq.Expression, source)))
            {
                newParameterProperties.ParameterSource = ParameterSourceType.MathsChannel;
                newParameterProperties.Parameter = item;

                alreadyExists = true;
                break;
            }

            // if there is no matching equation in the list - create one
            if (!alreadyExists && !IsSceneLoad)
            {
                // Only when the expression is absent and this is not a scene load is a matching
                // equation cloned from the MathsChannels collection. An expression absent from
                // both collections leaves the properties unresolved.
                foreach (MathsChannelEquation mathsChannel in MathsChannels.Equations.Where(eq => string.Equals(eq.Expression, source)))
                {
                    ((System.Windows.Application.Current as App).Dispatcher).Invoke(() =>
                    {
                        // Dispatcher.Invoke runs synchronously, so the clone is already in the
                        // list when the next line reads it.
                        mathsChannels.Equations.Add((MathsChannelEquation)mathsChannel.Clone());
                    });

                    newParameterProperties.ParameterSource = ParameterSourceType.MathsChannel;
                    // Reads the last item because the clone was just appended to the end of the
                    // list.
                    newParameterProperties.Parameter = mathsChannels.Equations[mathsChannels.Equations.Count - 1];

                    // Channels that this equation depends on are added after the equation itself.
                    AddAdditionalMathsChannels(mathsChannels, source);

                    break;
                }
            }

            return newParameterProperties;
        }

        /// <summary>
        /// Additional maths channels need to be added. The isn't an easy way to search for them.
        /// Best way so far is to add custom strings to the element's equation when saving the file
        /// e.g. replace(replace(replace([A],"##x##",""),"add_Operator_5",""),"##y##","")
        /// On loading we can look for strings and look them up in the maths channels list.
        /// Need to be careful that they exist
        /// </summary>
        /// <param name="mathsChannels">the maths channel settings to add to</param>
        /// <param name="source">the element's equation</param>
        private static void AddAdditionalMathsChannels(MathsChannelSettings mathsChannels,
                                                      string               source)
        {
            // The candidates come from MathsChannels, not from the settings resource the clones
            // are added to.
            foreach (MathsChannelEquation item in MathsChannels.Equations)
            {
                // check string contains the additional channel trigger
                if (source.Contains("add_" + item.Name))
                {
                    // check it doesn't already exist (don't want to add same channel more than once)
                    bool alreadyExists = false;
                    // Existing channels are matched by name. A channel already present, or added
                    // earlier in this loop, is not added again.
                    foreach (MathsChannelEquation mathsChannel in mathsChannels.Equations.Where(mc => string.Equals(mc.Name, item.Name)))
                    {
                        alreadyExists = true;
                        break;
                    }

                    if (!alreadyExists)
                    {
                        ((System.Windows.Application.Current as App).Dispatcher).Invoke(() =>
                        {
                            // Each added channel is a clone, added on the UI dispatcher just as in
                            // LoadMathsSource. The "add_" test above is a substring test, so a
                            // name that is the start of a longer marked name also matches.
                            mathsChannels.Equations.Add((MathsChannelEquation)item.Clone());
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Load an obd source
        /// </summary>
        /// <param name="source">the source value</param>
        /// <param name="elementType">the element type</param>
        /// <returns>the new parameter properties object</returns>
        private static ParameterProperties LoadObdSource(string source, ElementType elementType, string obdPid)
        {
            // The OBD source text is used only during a scene load. Otherwise the signal is found
            // by the stored PID.
            ParameterProperties newParameterProperties = new ParameterProperties(elementType);
            var obdSettings = (ObdSettings)System.Windows.Application.Current.Resources["ObdSettings"];

            // Outside scene load, the stored PID decides the signal, and the obd.channel[N] index
            // in the source is not read.
            if (!IsSceneLoad)
            {
                // resolve the signal by its stored PID
                Racelogic.DataSource.ObdSignal resolved = null;
                // An empty or unparseable PID skips the lookup and goes straight to the unresolved
                // notice below.
                if (TryParseObdPid(obdPid, out byte pid))
                {
                    // Signals already in the active OBD list are preferred over the pool of
                    // available signals.
                    resolved = obdSettings.Signals.FirstOrDefault(s => s.Pid == pid);
                    if (resolved == null)
                    {
                        // promote the matching available signal before falling back to the notice
                        Racelogic.DataSource.ObdSignal fromPool = obdSettings.AvailableSignals.FirstOrDefault(s => s.Pid == pid);
                        // A pooled signal with this PID is marked for logging and added to the
                        // shared active list. Later loads of the same PID then find it in the
                        // first lookup.
                        if (fromPool != null)
                        {
                            fromPool.Log = true;
                            obdSettings.Signals.Add(fromPool);
                            resolved = fromPool;
                        }
                    }
                }
                // Reached when no PID was stored or when no active or available signal has that
                // PID.
                if (resolved == null)
                {
                    // The notice goes to UnresolvedObdNotices rather than CrossProductNotices. The
                    // result keeps the Obd source type with no signal.
                    UnresolvedObdNotices.Add(Properties.Resources.CrossProductObdDataSourceItem);
                    newParameterProperties.ParameterSource = ParameterSourceType.Obd;
                    newParameterProperties.Parameter = null;
                    return newParameterProperties;
                }
                newParameterProperties.ParameterSource = ParameterSourceType.Obd;
                newParameterProperties.Parameter = resolved;
            }
            else if (GetObdChannelIndex(source, out byte channelIndex))
            {
                newParameterProperties.ParameterSource = ParameterSourceType.Obd;
                // During scene load the signal is chosen by its position in the active list.
                // GetObdChannelIndex has already checked that the index is in range.
                newParameterProperties.Parameter = obdSettings.Signals[channelIndex];
            }

            return newParameterProperties;
        }

        /// <summary>
        /// Accepts either hex with a "0x" or "0X" prefix or plain decimal, after trimming
        /// whitespace. For example, " 0x0C " and "12" both give 12. Values above 255 fail, as does
        /// "0x" with nothing after it.
        /// </summary>
        private static bool TryParseObdPid(string obdPid, out byte pid)
        {
            pid = 0;
            // Returns false for null, empty or whitespace-only text, leaving pid at 0.
            if (string.IsNullOrWhiteSpace(obdPid))
                return false;
            string trimmed = obdPid.Trim();
            if (trimmed.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return byte.TryParse(trimmed.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out pid);
            return byte.TryParse(trimmed, out pid);
        }

        /// <summary>
        /// Build the XML attribute name used to persist the underlying OBD PID alongside a colour
        /// block's <paramref name="dataSourceAttributeName"/>.
        /// </summary>
        internal static string ObdPidAttributeName(string dataSourceAttributeName = "datasource")
        {
            // With the default argument this gives "_datasource_obd_pid".
            return "_" + dataSourceAttributeName + "_obd_pid";
        }

        /// <summary>
        /// Read the persisted PID string for the colour block represented by <paramref name="element"/>.
        /// Returns <c>null</c> when the file does not carry one.
        /// </summary>
        internal static string ReadObdPid(XElement element, string dataSourceAttributeName = "datasource")
        {
            // Returns null when the element is null or has no such attribute.
            return element?.Attribute(ObdPidAttributeName(dataSourceAttributeName))?.Value;
        }

        /// <summary>
        /// Load an Oled source
        /// </summary>
        /// <param name="source">the source value</param>
        /// <param name="elementType">the element type</param>
        /// <returns>the new parameter properties object</returns>
        private static ParameterProperties LoadOledSource(string      source,
                                                          ElementType elementType)
        {
            // Unlike the lap timing loader, an unknown OLED name is not returned as null. It
            // throws, so no HdLite fallback happens.
            ParameterProperties newParameterProperties = new ParameterProperties(elementType) { ParameterSource = ParameterSourceType.Oled };
            // Only the first space-separated token selects the value, while the unit helpers get
            // the full source.
            switch (source.Split(new char[] { ' ' })[0])
            {
                case "plt_ref_ms": { newParameterProperties.Parameter = OledParameterSourceType.ReferenceLapTime; break; }
                case "plt_delta_t_ms": { newParameterProperties.Parameter = OledParameterSourceType.DeltaT; break; }
                case "plt_lap_ms": { newParameterProperties.Parameter = OledParameterSourceType.CurrentLapTime; break; }
                case "plt_delta_v_mps": { newParameterProperties.Parameter = OledParameterSourceType.DeltaV; newParameterProperties.SpeedUnits = GetSpeedUnits(source); break; }
                case "plt_lap_dist_m": { newParameterProperties.Parameter = OledParameterSourceType.LapDistance; newParameterProperties.DistanceUnits = GetDistanceUnits(source); break; }
                // The exception leaves LoadDataSource uncaught, so the caller of the load sees it.
                default: { throw new ArgumentException("LoadDataSource -> LoadOledSource() OLED source not handled"); }
            }

            return newParameterProperties;
        }

        /// <summary>
        /// Load a performance test source
        /// </summary>
        /// <param name="source">the source value</param>
        /// <param name="elementType">the element type</param>
        /// <returns>the new parameter properties object</returns>
        private static ParameterProperties LoadPerformanceTestSource(string source, ElementType elementType)
        {
            // Returned with no source type when no performance tests are defined.
            ParameterProperties newParameterProperties = new ParameterProperties(elementType);
            // When there is no running WPF application, the PerformanceTests setup is used instead
            // of the application resource.
            PerformanceTestSetup performanceTestSetup = System.Windows.Application.Current != null
                ? (PerformanceTestSetup)System.Windows.Application.Current.Resources["PerformanceTestSettings"]
                : PerformanceTests;

            if (performanceTestSetup.AllTests.Count > 0)
            {
                // Once any test exists, the source type is set, even when the test number below
                // fails to parse or is out of range.
                newParameterProperties.ParameterSource = ParameterSourceType.PerformanceTest;

                // need to find test number
                if (int.TryParse(source.Remove(source.IndexOf(']')).Remove(0, 5), out int testNumber) && testNumber < performanceTestSetup.AllTests.Count)
                {
                    // The number is read by cutting the source at the first ']' and dropping the
                    // first five characters, so "abcd[2].time_ms" gives test 2.
                    newParameterProperties.Parameter = performanceTestSetup.AllTests[testNumber];

                    // Skips past "]." to the field name: "abcd[2].time_ms" gives "time_ms". An
                    // unlisted field leaves PerformanceTestDisplay at its default.
                    switch (source.Remove(0, source.IndexOf(']') + 2).Split(new char[] { ' ' })[0])
                    {
                        case "time_min_ms": { newParameterProperties.PerformanceTestDisplay = PerformanceTestDisplayType.BestTimeTaken; break; }
                        case "dist_mm": { newParameterProperties.PerformanceTestDisplay = PerformanceTestDisplayType.Distance; break; }
                        case "lngacc_max_mps2": { newParameterProperties.PerformanceTestDisplay = PerformanceTestDisplayType.PeakAcceleration; break; }
                        case "time_ms": { newParameterProperties.PerformanceTestDisplay = PerformanceTestDisplayType.TimeTaken; break; }
                        case "spd_avg_mps": { newParameterProperties.PerformanceTestDisplay = PerformanceTestDisplayType.VelocityAverage; break; }
                        case "spd_max_mps": { newParameterProperties.PerformanceTestDisplay = PerformanceTestDisplayType.VelocityMax; break; }
                        case "spd_tst_mps": { newParameterProperties.PerformanceTestDisplay = PerformanceTestDisplayType.VelocityEnd; break; }
                    }
                }
            }

            // Parameter holds the test object itself, and PerformanceTestDisplay selects which of
            // its results is shown.
            return newParameterProperties;
        }
    }
}
