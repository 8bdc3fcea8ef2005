/*
 * Reads parts of a settings XML document into scene settings and into plain result objects. The
 * two CAN channel loaders build a CanFdFullSignal from each "channel" element's attributes and
 * turn it into a CanSignal through ILoadCallbacks. Resolved signals go straight into the scene's
 * loaded signal lists, while unresolved ones are held back and appended after every channel has
 * been read; multiplexors are collected and handed back per bus. The other methods read attributes
 * one by one for colour blocks, display ranges, gauges, data logger maths channels and Ethernet
 * settings. Unknown attributes are ignored, and a number that fails to parse leaves the field at
 * its starting value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Racelogic.DataSource;
using Racelogic.DataSource.CanFd;
using ZenveTec.Settings.Maths;

namespace ZenveTec.Settings
{
    using System.Runtime.CompilerServices;
    using CommunityToolkit.Mvvm.ComponentModel;
    using Racelogic.CanGateway;
    using Racelogic.WPF.Controls;

    /// <summary>
    /// This is a static class that allows the loading of the settings.
    /// </summary>
    public static partial class FileRoutines
    {
        /// <summary>
        /// This static class provides the ability to load a VBOX settings file.
        /// </summary>
        public static partial class Load
        {
            /// <summary>
            /// Returns the multiplexor signal for a bin, reusing one already in newMultiplexors
            /// when an equal signal exists and otherwise creating and appending one. This lets
            /// several multiplexed channels that share a multiplexor point at the same CanSignal
            /// instance. It returns null only when the bin has no multiplexor attribute text. The
            /// list is owned by the caller and grows across calls.
            /// </summary>
            internal static CanSignal? CheckForMultiplexors(VciBin vciBin, List<CanSignal> newMultiplexors, ByteOrder byteOrder, uint dataLengthCode, ProductType product, ILoadCallbacks callbacks)
            {
                CanSignal? multiplexorSignal = null;
                var multiplexorExists = false;
                if (!string.IsNullOrEmpty(vciBin.MultiplexorSignalAttributes))
                {
                    // The top bit of the bin identifier marks an extended frame and is masked off
                    // the identifier itself. For example, 0x80000123 gives Identifier 0x123 with
                    // IsExtended true, while 0x123 gives Identifier 0x123 with IsExtended false.
                    CanFdFullSignal wtMultiplexor = new CanFdFullSignal
                    {
                        Identifier = (uint)(vciBin.Identifier & int.MaxValue), IsExtended = (vciBin.Identifier & 0x80000000L) == 0x80000000L, ByteOrder = byteOrder, DataLengthCode = dataLengthCode, Name = vciBin.MultiplexorName, MultiplexorType = MultiplexorType.Multiplexor
                    };
                    // The attribute string fills in the bit layout, and the signal must be
                    // complete before the equality check below, which compares whole signals. Its
                    // success flag is not checked here.
                    LoadSignalAttributesFromString(vciBin.MultiplexorSignalAttributes, vciBin, ref wtMultiplexor, product);
                    // Only the first match is used. The loop exits after it, so duplicates already
                    // in the list are left as they are.
                    foreach (var newMultiplexer in newMultiplexors.Where(s => s.Signal.Equals(wtMultiplexor)))
                    {
                        multiplexorExists = true;
                        multiplexorSignal = newMultiplexer;
                        break;
                    }
                    // A new multiplexor is always created with the CAN database source and empty
                    // source text. The value returned is the element just appended at the end of
                    // the list.
                    if (!multiplexorExists)
                    {
                        newMultiplexors.Add(callbacks.CreateCanSignal(CanOrBluetoothSourceType.CanDatabase, string.Empty, wtMultiplexor));
                        multiplexorSignal = newMultiplexors[newMultiplexors.Count - 1];
                    }
                }

                return multiplexorSignal;
            }

            /// <summary>
            /// Loads single-bus channels whose layout comes from a list of bins that each channel
            /// references by index. It adds resolved signals to sceneSettings.LoadedCanSignals,
            /// adds unresolved ones after all channels, and reports every multiplexor it creates
            /// under bus key 0.
            /// </summary>
            internal static void LoadVciChannels(XElement channels, List<VciBin> vciBins, ISceneSettings sceneSettings, ILoadCallbacks callbacks, ProductType product, out Dictionary<int, List<CanSignal>> newMultiplexorsByBus)
            {
                // The out dictionary is assigned before the empty check, so callers always receive
                // a dictionary. It stays empty when there are no channels or no multiplexors.
                newMultiplexorsByBus = new Dictionary<int, List<CanSignal>>();
                // An element with no content has no channels, so nothing in the scene is touched.
                if (channels.IsEmpty)
                {
                    return;
                }

                var canSettings = sceneSettings.CanSettings;
                var signals = sceneSettings.LoadedCanSignals;
                var unresolvedSignals = new List<CanSignal>();
                var multiplexors = new List<CanSignal>();
                var i = 0;
                // The bin index i is declared outside this loop, but each channel sets it again
                // through its own "bin" attribute before it is used. A channel without a valid bin
                // is skipped.
                foreach (var channel in channels.Elements().Where(e => e.Name.LocalName == "channel"))
                {
                    var isValid = false;
                    CanFdFullSignal wtCanChannel = new CanFdFullSignal();
                    foreach (var wtChannelAttribute in channel.Attributes())
                    {
                        switch (wtChannelAttribute.Name.LocalName)
                        {
                            case "name":
                                wtCanChannel.Name = wtChannelAttribute.Value;
                                break;

                            case "units":
                                wtCanChannel.Units = wtChannelAttribute.Value;
                                break;

                            case "bin":
                                // The bin index must parse and be within the list. For example,
                                // with 3 bins, "2" is valid, while "3" or "x" marks the channel
                                // invalid.
                                isValid = int.TryParse(wtChannelAttribute.Value, out i) && vciBins.Count > i;
                                break;

                            case "signal":
                                // Signal attributes are applied only if a valid bin was seen
                                // earlier in the attribute order, and their parse result then
                                // decides whether the channel is valid.
                                if (isValid)
                                {
                                    isValid = LoadSignalAttributesFromString(wtChannelAttribute.Value, vciBins[i], ref wtCanChannel, product);
                                }

                                break;
                        }
                    }

                    // Invalid channels are skipped before any scene state is read or changed.
                    if (!isValid)
                    {
                        continue;
                    }
                    // The baud rate is saved here and written back after the source candidates
                    // run, so any change made while resolving this channel does not persist.
                    var baudRate = canSettings.BaudRate;
                    // The channel's frame follows the bus's FD setting, which is set before the
                    // duplicate check so it takes part in that comparison.
                    wtCanChannel.DataFrame.IsFlexibleDataRate = canSettings.IsFdEnabled;
                    
                    // A channel equal to a signal already configured on the bus is not loaded
                    // again.
                    if (canSettings.Signals.FirstOrDefault(c => c.Signal.Equals(wtCanChannel)) != null)
                    {
                        continue;
                    }
                    CanSignal? multiplexorSignal = null;
                    CanSignal? multiplexSignal = null;
                    var success = false;
                    // The bin's source lists candidates separated by commas, and they are tried in
                    // order until one succeeds.
                    foreach (var source in vciBins[i].Source.Split(','))
                    {
                        // Stops at the first candidate that produced a signal or was handled by
                        // the callback.
                        if (success)
                        {
                            break;
                        }

                        // Vehicle database sources are passed only to the callback. If it reports
                        // failure, the loop moves on to the next candidate.
                        if (source.StartsWith(CanOrBluetoothSourceType.VehicleDatabase + "->"))
                        {
                            success = callbacks.OnUnresolvedVciSignal(wtCanChannel, source, canSettings, product);
                            continue;
                        }

                        // A source that names a CanOrBluetoothSourceType value is resolved right
                        // away and added to the loaded signals.
                        if (Enum.TryParse(source, out CanOrBluetoothSourceType canType))
                        {
                            // Bins without multiplexor text give plain signals. Otherwise the
                            // channel becomes a multiplexed signal that is linked to a shared
                            // multiplexor and takes its multiplexor value from the bin.
                            if (string.IsNullOrEmpty(vciBins[i].MultiplexorSignalAttributes))
                            {
                                signals.Add(callbacks.CreateCanSignal(canType, string.Empty, wtCanChannel));
                                success = true;
                            }
                            else
                            {
                                // With multiplexor text present, CheckForMultiplexors finds or
                                // creates the shared multiplexor in the local list, which is
                                // reported under bus 0 at the end.
                                multiplexorSignal = CheckForMultiplexors(vciBins[i], multiplexors, wtCanChannel.ByteOrder, wtCanChannel.DataLengthCode, product, callbacks);

                                if (multiplexorSignal != null)
                                {
                                    multiplexSignal = callbacks.CreateCanSignal(canType, string.Empty, wtCanChannel);
                                    multiplexSignal.Signal.MultiplexorType = MultiplexorType.Multiplexed;
                                    multiplexSignal.Signal.Multiplexor = vciBins[i].MultiplexorValue;
                                    multiplexSignal.MultiplexorSignal = multiplexorSignal;
                                    signals.Add(multiplexSignal);
                                    success = true;
                                }
                            }
                        }
                        else if (!callbacks.OnUnresolvedVciSignal(wtCanChannel, source, canSettings, product))
                        {
                            // Reached when the source is not a known type name and the callback
                            // did not take it. The channel is kept as an unresolved CAN database
                            // signal that carries the source text and is linked to a multiplexor
                            // when the bin defines one.
                            multiplexorSignal = CheckForMultiplexors(vciBins[i], multiplexors, wtCanChannel.ByteOrder, wtCanChannel.DataLengthCode, product, callbacks);
                            if (source.Contains("->"))
                            {
                                multiplexSignal = callbacks.CreateCanSignal(CanOrBluetoothSourceType.CanDatabase, source, wtCanChannel);
                            }

                            // Either branch yields a CAN database signal built from the source
                            // text, so multiplexSignal is never null past this point.
                            if (multiplexSignal == null)
                            {
                                multiplexSignal = callbacks.CreateCanSignal(CanOrBluetoothSourceType.CanDatabase, source, wtCanChannel);
                            }

                            // Multiplexor details are copied from the bin only when the bin
                            // defines a multiplexor.
                            if (multiplexorSignal != null)
                            {
                                multiplexSignal.Signal.MultiplexorType = MultiplexorType.Multiplexed;
                                multiplexSignal.Signal.Multiplexor = vciBins[i].MultiplexorValue;
                                multiplexSignal.MultiplexorSignal = multiplexorSignal;
                            }

                            // Unresolved signals are held back so they land after every resolved
                            // signal in the loaded list.
                            unresolvedSignals.Add(multiplexSignal);
                            success = true;
                        }
                        else
                        {
                            // The callback handled the source itself, so nothing is added here.
                            success = true;
                        }
                    }

                    // Restores the rate saved before the candidates ran, even when no candidate
                    // succeeded.
                    canSettings.BaudRate = baudRate;
                }

                // Appends the held-back unresolved signals in the order they were met.
                foreach (var unresolvedSignal in unresolvedSignals)
                {
                    signals.Add(unresolvedSignal);
                }
                // Bus 0 gets an entry only when at least one multiplexor was created.
                if (multiplexors.Count > 0)
                {
                    newMultiplexorsByBus[0] = multiplexors;
                }
            }

            /// <summary>
            /// Loads channels for up to two buses, where each channel names its bus and carries its
            /// own identifier, DLC, scaling and multiplexing attributes. Signals go to the loaded
            /// list of the matching bus. Multiplexors are grouped per bus in the out dictionary,
            /// and a multiplexed channel can only link to a multiplexor listed earlier on the same
            /// bus.
            /// </summary>
            internal static void LoadHd1VciChannels(XElement channels, ISceneSettings sceneSettings, ILoadCallbacks callbacks, ProductType product, out Dictionary<int, List<CanSignal>> newMultiplexorsByBus)
            {
                // Matches a multiplexed channel to an available multiplexor using
                // MultiplexorComparer rather than full signal equality, and returns the first
                // match or null.
                CanSignal? GetMultiplexor(IList<CanSignal> availableMultiplexors, CanFdFullSignal multiplexedSignal)
                {
                    var comparer = new MultiplexorComparer();
                    return availableMultiplexors.FirstOrDefault(wt => comparer.Equals(wt.Signal, multiplexedSignal));
                }

                // Multiplexors are collected per bus index, and this same dictionary object is
                // handed back through the out parameter.
                var multiplexorsByBus = new Dictionary<int, List<CanSignal>>();

                // Creates the bus list the first time a multiplexor is added for that bus, so
                // buses without multiplexors get no entry.
                List<CanSignal> GetOrCreateMultiplexorList(int busIndex)
                {
                    if (!multiplexorsByBus.TryGetValue(busIndex, out var busMultiplexors))
                    {
                        busMultiplexors = new List<CanSignal>();
                        multiplexorsByBus[busIndex] = busMultiplexors;
                    }

                    return busMultiplexors;
                }

                // Assigned before the empty check, so the caller gets the dictionary even when
                // there are no channels.
                newMultiplexorsByBus = multiplexorsByBus;
                if (channels.IsEmpty)
                {
                    return;
                }

                var canSettings1 = sceneSettings.CanSettings;
                var canSettings2 = sceneSettings.CanSettings2;
                // Index 0 holds bus 0 lists and index 1 holds the second bus, so a channel's bus
                // number is used directly as the index. Only bus numbers 0 and 1 pick an entry.
                var allSignals = new[] { sceneSettings.LoadedCanSignals, sceneSettings.LoadedCanSignals2 };
                var allUnresolvedSignals = new[] { new List<CanSignal>(), new List<CanSignal>() };
                // These per-channel values are declared outside the loop but reset at the top of
                // each pass, so nothing carries over from the previous channel.
                int? vciBusNo = null;
                string canSignalText = string.Empty;
                string busSourceText = string.Empty;
                float multiplexorValue = 0;
                foreach (var channel in channels.Elements().Where(e => e.Name.LocalName == "channel"))
                {
                    vciBusNo = null;
                    canSignalText = string.Empty;
                    busSourceText = string.Empty;
                    multiplexorValue = 0;
                    // A fresh signal per channel, filled from its attributes in document order.
                    CanFdFullSignal canChannel = new CanFdFullSignal();
                    foreach (var channelAttribute in channel.Attributes())
                    {
                        switch (channelAttribute.Name.LocalName)
                        {
                            case "name":
                                canChannel.Name = channelAttribute.Value;
                                break;

                            case "units":
                                canChannel.Units = channelAttribute.Value;
                                break;

                            // A channel whose bus fails to parse, or that has no bus, is skipped
                            // after the attribute loop.
                            case "bus":
                                if (!int.TryParse(channelAttribute.Value, out var busNo))
                                {
                                    break;
                                }
                                vciBusNo = busNo;
                                break;

                            // The top bit of id marks an extended frame and is cleared from the
                            // identifier. For example, "2147483940" is 0x80000124 and gives
                            // IsExtended true with Identifier 0x124.
                            case "id":
                                if (!uint.TryParse(channelAttribute.Value, out var id))
                                {
                                    break;
                                }

                                // Checked on the raw value before masking, since masking clears
                                // the very bit being tested.
                                canChannel.IsExtended = (id & 0x80000000) == 0x80000000;
                                canChannel.Identifier = id & 0x7FFFFFFF;
                                break;

                            case "dlc":
                                if (!uint.TryParse(channelAttribute.Value, out var dlc))
                                {
                                    break;
                                }

                                canChannel.DataLengthCode = dlc;
                                break;

                            case "scale":
                                if (!double.TryParse(channelAttribute.Value, out var scale))
                                {
                                    break;
                                }

                                canChannel.Scale = scale;
                                break;

                            case "offset":
                                if (!double.TryParse(channelAttribute.Value, out var offset))
                                {
                                    break;
                                }

                                canChannel.Offset = offset;
                                break;

                            case "max":
                                if (!double.TryParse(channelAttribute.Value, out var maximum))
                                {
                                    break;
                                }

                                canChannel.Maximum = maximum;
                                break;

                            case "min":
                                if (!double.TryParse(channelAttribute.Value, out var minimum))
                                {
                                    break;
                                }

                                canChannel.Minimum = minimum;
                                break;

                            // Signal and source text are only stored here and used after all
                            // attributes have been read.
                            case "signal":
                                canSignalText = channelAttribute.Value;
                                break;

                            case "source":
                                busSourceText = channelAttribute.Value;
                                break;

                            // The mplex value is either a bare type or "type,value". "None" and
                            // "Standard" set the type, and "M<n>" sets Multiplexed with selector
                            // n. For example, "M3,2.5" sets Multiplexed with Multiplexor 3 and
                            // records 2.5 as multiplexorValue.
                            case "mplex":
                                if (!channelAttribute.Value.Contains(","))
                                {
                                    // The bare form is parsed only for its effect on canChannel's
                                    // type and selector, so its result is not needed.
                                    var _ = ParseMultiplexorType(channelAttribute.Value);
                                    break;
                                }

                                var mplexParts = channelAttribute.Value.Split(',');
                                // The pair form needs exactly two parts and a valid type.
                                // Otherwise multiplexorValue stays 0, though a valid type in the
                                // first part is still applied.
                                if (mplexParts.Length == 2 && ParseMultiplexorType(mplexParts[0]) && float.TryParse(mplexParts[1], out var value))
                                {
                                    multiplexorValue = value;
                                }

                                break;
                        }
                    }

                    // Without a usable bus number, the channel is dropped before any bus state is
                    // read.
                    if (!vciBusNo.HasValue)
                    {
                        continue;
                    }

                    var vciBusIndex = vciBusNo.Value;
                    // Bus 0 uses the first CAN settings and every other number uses the second.
                    var canSettings = (vciBusNo == 0) ? canSettings1 : canSettings2;
                    var signals = allSignals[vciBusIndex];
                    var unresolvedSignals = allUnresolvedSignals[vciBusIndex];
                    // The baud rate is saved so it can be put back after this channel is
                    // processed. The restore happens on every path past this point except the
                    // duplicate skip, which changes nothing.
                    var baudRate = canSettings.BaudRate;
                    canChannel.DataFrame.IsFlexibleDataRate = canSettings.IsFdEnabled;
                    
                    // A channel equal to a signal already configured on its bus is not loaded
                    // again.
                    if (canSettings.Signals.FirstOrDefault(wt => wt.Signal.Equals(canChannel)) != null)
                    {
                        continue;
                    }

                    // This local function captures canChannel and is called from the mplex case
                    // above. It writes the type and selector straight onto the channel and returns
                    // false on text it does not recognise.
                    bool ParseMultiplexorType(string value)
                    {
                        switch (value)
                        {
                            case "None":
                                canChannel.MultiplexorType = MultiplexorType.None;
                                return true;
                            case "Standard":
                                canChannel.MultiplexorType = MultiplexorType.Multiplexor;
                                return true;
                            // Anything other than the two names must be "M" followed by an integer
                            // of at least one digit. For example, "M12" gives selector 12, while
                            // "M" or "X5" is rejected.
                            default:
                                if (value.Length < 2)
                                {
                                    return false;
                                }

                                if (value[0] != 'M' || !int.TryParse(value.AsSpan(1), out var multiplexedValue))
                                {
                                    return false;
                                }

                                canChannel.MultiplexorType = MultiplexorType.Multiplexed;
                                canChannel.Multiplexor = multiplexedValue;
                                return true;;
                        }
                    }

                    CanSignal? vciMultiplexorSignal = null;
                    CanSignal? vciMultiplexedSignal = null;
                    CanSignal? vciUnresolvedSignal = null;

                    // Vehicle database sources skip the signal attribute text entirely.
                    // Non-multiplexor channels go to the callback, while multiplexor channels are
                    // not loaded at all.
                    if (busSourceText.StartsWith(CanOrBluetoothSourceType.VehicleDatabase + "->"))
                    {
                        if (canChannel.MultiplexorType != MultiplexorType.Multiplexor)
                        {
                            callbacks.OnUnresolvedVciSignal(canChannel, busSourceText, canSettings, product);
                        }

                        canSettings.BaudRate = baudRate;
                        continue;
                    }

                    // If the signal text does not parse, nothing is added for this channel.
                    if (LoadSignalAttributesFromString(canSignalText, null, ref canChannel, product))
                    {
                        // A multiplexor is accepted even when the source is not a type name,
                        // because that branch always uses the CAN database source. The parsed
                        // canType is used only in the other two branches.
                        if (Enum.TryParse(busSourceText, out CanOrBluetoothSourceType canType) || canChannel.MultiplexorType == MultiplexorType.Multiplexor)
                        {
                            switch (canChannel.MultiplexorType)
                            {
                                // The multiplexor is kept only in the per-bus list for later
                                // linking and is not added to the bus's loaded signals here.
                                case MultiplexorType.Multiplexor:
                                    vciMultiplexorSignal = callbacks.CreateCanSignal(CanOrBluetoothSourceType.CanDatabase, string.Empty, canChannel);
                                    GetOrCreateMultiplexorList(vciBusIndex).Add(vciMultiplexorSignal);
                                    break;
                                // A plain signal goes straight into the bus's loaded list.
                                case MultiplexorType.None:
                                    signals.Add(callbacks.CreateCanSignal(canType, string.Empty, canChannel));
                                    break;
                                case MultiplexorType.Multiplexed:
                                    // A multiplexed channel with no matching multiplexor earlier
                                    // on its bus is silently dropped.
                                    var multiplexor = multiplexorsByBus.TryGetValue(vciBusIndex, out var busMultiplexors) ? GetMultiplexor(busMultiplexors, canChannel) : null;
                                    if (multiplexor == null)
                                    {
                                        break;
                                    }

                                    // The value from the mplex pair replaces the selector parsed
                                    // from "M<n>", and it is 0 when no pair value was given.
                                    canChannel.Multiplexor = multiplexorValue;
                                    vciMultiplexedSignal = callbacks.CreateCanSignal(canType, string.Empty, canChannel);
                                    vciMultiplexedSignal.MultiplexorSignal = multiplexor;
                                    signals.Add(vciMultiplexedSignal);
                                    break;
                            }
                        }
                        else if (!callbacks.OnUnresolvedVciSignal(canChannel, busSourceText, canSettings, product))
                        {
                            // When the source is unresolved, a multiplexed channel is still linked
                            // if its multiplexor is known, and it is created with empty source
                            // text. Otherwise it falls through to a plain unresolved signal that
                            // keeps the source text.
                            if (canChannel.MultiplexorType == MultiplexorType.Multiplexed)
                            {
                                var unresolvedMultiplexor = multiplexorsByBus.TryGetValue(vciBusIndex, out var unresolvedBusMultiplexors) ? GetMultiplexor(unresolvedBusMultiplexors, canChannel) : null;
                                if (unresolvedMultiplexor != null)
                                {
                                    canChannel.Multiplexor = multiplexorValue;
                                    vciUnresolvedSignal = callbacks.CreateCanSignal(CanOrBluetoothSourceType.CanDatabase, string.Empty, canChannel);
                                    vciUnresolvedSignal.MultiplexorSignal = unresolvedMultiplexor;
                                }
                            }

                            // Covers non-multiplexed channels and multiplexed ones whose
                            // multiplexor was not found.
                            if (vciUnresolvedSignal == null)
                            {
                                vciUnresolvedSignal = callbacks.CreateCanSignal(CanOrBluetoothSourceType.CanDatabase, busSourceText, canChannel);
                            }

                            // Held back per bus so that unresolved signals follow all resolved
                            // ones in that bus's list.
                            unresolvedSignals.Add(vciUnresolvedSignal);
                        }
                    }

                    // Restores the rate whether or not a signal was created for this channel.
                    canSettings.BaudRate = baudRate;
                }

                // Bus 0 unresolved signals are always merged into its loaded list.
                foreach (var unresolvedSignal in allUnresolvedSignals[0])
                {
                    allSignals[0].Add(unresolvedSignal);
                }

                // Bus 1 unresolved signals are merged only when a second CAN settings object
                // exists.
                if (canSettings2 != null)
                {
                    foreach (var unresolvedSignal in allUnresolvedSignals[1])
                    {
                        allSignals[1].Add(unresolvedSignal);
                    }
                }
            }

            /// <summary>
            /// Parse colour block.
            /// </summary>
            public static LoadColourBlockResult ParseColourBlock(XElement colourBlock)
            {
                // Attributes may come in any order. Each one sets only its own field, and those
                // that are missing or fail to parse keep the defaults of the new result.
                var retVal = new LoadColourBlockResult();
                foreach (var attribute in colourBlock.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "datasource":
                            retVal.DataSource = attribute.Value;
                            break;

                        case "size":
                            // The size is read as two invariant numbers in parentheses, and the
                            // attribute is ignored if either one fails to parse.
                            var parenthesisValues = Helper.GetValuesFromParenthesis(attribute.Value, 2);
                            if (parenthesisValues == null || !double.TryParse(parenthesisValues[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x) || !double.TryParse(parenthesisValues[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                            {
                                break;
                            }
                            retVal.Size = new Size(x, y);
                            break;

                        case "range_min":
                            if (!double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var rangeMinimum))
                            {
                                break;
                            }
                            retVal.RangeMinimum = rangeMinimum;
                            break;

                        case "colour_min":
                            // The colour text is passed to Helper.LoadColour together with the
                            // colour the result already holds.
                            retVal.StartColour = Helper.LoadColour(attribute.Value, retVal.StartColour);
                            break;

                        case "range_stop_1":
                            if (!double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var rangeStop1Value))
                            {
                                break;
                            }
                            retVal.Stop1Value = rangeStop1Value;
                            break;

                        case "colour_stop_1":
                            retVal.Stop1Colour = Helper.LoadColour(attribute.Value, retVal.Stop1Colour);
                            break;

                        case "range_stop_2":
                            if (!double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var rangeStop2Value))
                            {
                                break;
                            }
                            retVal.Stop2Value = rangeStop2Value;
                            break;

                        case "colour_stop_2":
                            retVal.Stop2Colour = Helper.LoadColour(attribute.Value, retVal.Stop2Colour);
                            break;

                        case "range_max":
                            if (!double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var rangeMax))
                            {
                                break;
                            }
                            retVal.RangeMaximum = rangeMax;
                            break;

                        case "colour_max":
                            retVal.EndColour = Helper.LoadColour(attribute.Value, retVal.EndColour);
                            break;

                        case "_transparent":
                            // Only "true" in any letter case sets the flag, and every other value
                            // clears it.
                            retVal.IsTransparent = string.Equals(attribute.Value, "true", StringComparison.OrdinalIgnoreCase);
                            break;

                        case "_autoCalcStopValues":
                            retVal.AutoCalculateStopValues = string.Equals(attribute.Value, "true", StringComparison.OrdinalIgnoreCase);
                            break;
                    }
                }

                return retVal;
            }

            /// <summary>
            /// Loads the data logger settings.
            /// </summary>
            public static void DataLogger(XElement dataLoggerElement, ISceneSettings sceneSettings, List<string> warnings)
            {
                // Extra channels are cleared first, so a load replaces them even when no vbo
                // element is found.
                sceneSettings.DataLoggerExtraChannels.Clear();

                var mathsChannels = sceneSettings.LoadedMathsChannels;
                // Only the first "vbo" child is read, and a missing or empty one leaves the maths
                // channels unchanged.
                var vboElement = dataLoggerElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "vbo"));
                if (vboElement == null || vboElement.IsEmpty)
                {
                    return;
                }

                foreach (var channel in vboElement.Elements().Where(e => string.Equals(e.Name.LocalName, "channel")))
                {
                    // Channels without a datasource attribute are ignored.
                    var dataSource = channel.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "datasource"));
                    if (dataSource == null)
                    {
                        continue;
                    }

                    // Maths channels need a header, which becomes the channel name. Channels with
                    // "gnss." sources are kept as raw XML, and any other source is ignored.
                    if (dataSource.Value.StartsWith("maths.eqn{"))
                    {
                        var header = channel.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "header"));
                        if (header == null)
                        {
                            continue;
                        }

                        // Removing the first 6 characters drops the "maths." prefix. For example,
                        // "maths.eqn{a+b}" becomes "eqn{a+b}" before the equation is extracted.
                        var equation = Helper.GetMathsEquation(dataSource.Value.Remove(0, 6));
                        var mathChannelFound = false;
                        // A channel whose name and English-formatted expression both match an
                        // existing one is not added again.
                        foreach (IMathsChannel mathsChannel in mathsChannels.Where(m => string.Equals(m.Name, header.Value) && string.Equals(m.EnglishFormattedExpression, equation)))
                        {
                            mathChannelFound = true;
                            break;
                        }

                        if (mathChannelFound)
                        {
                            continue;
                        }

                        // The new channel gets its units and its list of referenced elements
                        // before it is added to the scene's maths channels.
                        var wtMathChannel = new MathsChannelEquationBase(header.Value, equation);
                        var units = channel.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "units"));
                        if (units != null)
                        {
                            wtMathChannel.Units = units.Value;
                        }

                        // The same prefix-stripped source text is parsed again to list the data
                        // sources the expression uses.
                        wtMathChannel.ElementsUsed = new ReadOnlyCollection<ExpressionElement>(Helper.ParseMathsDataSources(dataSource.Value.Remove(0, 6)).ToList());
                        mathsChannels.Add(wtMathChannel);
                    }
                    else if (dataSource.Value.StartsWith("gnss."))
                    {
                        // The element itself is stored, not a copy of its values.
                        sceneSettings.DataLoggerExtraChannels.Add(channel);
                    }
                }
            }

            /// <summary>
            /// This method parses the display range element.
            /// </summary>
            /// <param name="displayRange">The display range.</param>
            /// <returns>The display range object.</returns>
            public static LoadDisplayRangeResult ParseDisplayRange(XElement displayRange)
            {
                // Attributes are read before child elements, so IsCarousel and Font are already
                // set when the children are parsed.
                var retVal = new LoadDisplayRangeResult();
                foreach (var displayRangeAttribute in displayRange.Attributes())
                {
                    switch (displayRangeAttribute.Name.LocalName)
                    {
                        case "datasource":
                            retVal.DataSource = displayRangeAttribute.Value;
                            // The datasource is matched against the carousel format that the
                            // saving code produces. On a match, the channel is flagged as a
                            // carousel and its change time is read.
                            var match = BuildCarouselPattern().Match(retVal.DataSource);
                            if (!match.Success)
                            {
                                break;
                            }
                            retVal.IsCarousel = true;
                            // The named group only matches digits without a leading zero, so the
                            // text handed to int.Parse is a positive integer string.
                            retVal.CarouselChangeTime = int.Parse(match.Groups["changeTime"].Value);
                            break;
                        case "_font":
                            retVal.Font = displayRangeAttribute.Value;
                            break;

                        case "_transparent":
                            retVal.IsTransparent = string.Equals(displayRangeAttribute.Value, "true", StringComparison.OrdinalIgnoreCase);
                            break;
                    }
                }

                // Children are handled in document order, and other child element names are
                // ignored.
                foreach (var childElement in displayRange.Elements().Where(e => string.Equals(e.Name.LocalName, "disprng") || string.Equals(e.Name.LocalName, "default_image")))
                {
                    if (string.Equals(childElement.Name.LocalName, "default_image"))
                    {
                        // Everything gets added to children, even the default image.
                        retVal.Children.Add(ParseDisplayRangeChild(childElement, retVal.Font));
                    }
                    else if (string.Equals(childElement.Name.LocalName, "disprng"))
                    {
                        // If there is no default image element and no child then we must add one so you can see
                        // the ranges in the draw panel.
                        // The default image will always have a range if existing, so no need to keep track of that.
                        if (retVal.Children.Count == 0 && !retVal.IsCarousel)
                        {
                            // A blank entry is inserted ahead of the first range only when nothing
                            // has been added yet and the channel is not a carousel, so the first
                            // real range is never at index 0 in that case.
                            retVal.Children.Add(new LoadDisplayRangeChildResult());
                        }

                        retVal.Children.Add(ParseDisplayRangeChild(childElement, retVal.Font));
                    }
                }

                return retVal;
            }

            /// <summary>
            /// Builds one display range entry from a child element, starting its colour from the
            /// parent's font string and letting a "_colour" attribute override it. Text-less or
            /// unparsable attributes leave their fields unset.
            /// </summary>
            private static LoadDisplayRangeChildResult ParseDisplayRangeChild(XElement displayRangeChild, string font)
            {
                var retVal = new LoadDisplayRangeChildResult();
                double x, y;
                // The font string is expected to carry its colour after a '#'; the colour starts
                // from that part and a later "_colour" attribute replaces it. If the font has no
                // '#', the default colour is used.
                var colourIndex = font?.IndexOf('#') ?? -1;
                var colour = colourIndex >= 0 ? Helper.LoadColour(font!.Substring(colourIndex), TypeFaceOptions.DefaultColour) : TypeFaceOptions.DefaultColour;
                foreach (var displayRangeChildAttribute in displayRangeChild.Attributes())
                {
                    switch (displayRangeChildAttribute.Name.LocalName)
                    {
                        // "(x,y)" sets Minimum to x and Maximum to y. For example, "(10,20)" gives
                        // a minimum of 10 and a maximum of 20, and a failed parse leaves both
                        // unset.
                        case "range":
                            var parenthesisValues = Helper.GetValuesFromParenthesis(displayRangeChildAttribute.Value, 2);
                            if (parenthesisValues == null || !double.TryParse(parenthesisValues[0], out x) || !double.TryParse(parenthesisValues[1], out y))
                            {
                                break;
                            }
                            retVal.Maximum = y;
                            retVal.Minimum = x;
                            break;
                        
                        case "image":
                            retVal.ImageKey = displayRangeChildAttribute.Value;
                            break;

                        // Reuses the same two-value parenthesis format, this time for the target
                        // point location.
                        case "trgtpt_offset":
                            parenthesisValues = Helper.GetValuesFromParenthesis(displayRangeChildAttribute.Value, 2);
                            if (parenthesisValues == null || !double.TryParse(parenthesisValues[0], out x) || !double.TryParse(parenthesisValues[1], out y))
                            {
                                break;
                            }
                            retVal.Location = new Point(x, y);
                            break;

                        case "_text":
                            retVal.Text = displayRangeChildAttribute.Value;
                            break;

                        case "_size":
                            retVal.Size = Helper.ParseSize(displayRangeChildAttribute.Value);
                            break;

                        case "_colour":
                            // The value is converted with WPF's ColorConverter, and the resulting
                            // colour replaces the one taken from the font.
                            colour = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(displayRangeChildAttribute.Value);
                            break;
                    }
                }

                // The colour is applied after all attributes, so "_colour" wins over the font
                // whatever the attribute order.
                retVal.Colour = colour;
                return retVal;
            }

            /// <summary>
            /// Derives the carousel regex from Save.CarouselDataSource so the load format follows
            /// the save format. It renders two marker numbers, escapes the result, and swaps each
            /// marker's text for a named group of positive integers anchored to the whole string.
            /// </summary>
            private static Regex BuildCarouselPattern()
            {
                // The two marker numbers only need to appear as distinct digit runs in the
                // rendered text so that each can be replaced by its own group.
                var placeholder = Save.CarouselDataSource(111111, 222222);
                // Escaping happens before the replacement, so only the markers turn into groups
                // and every other character must match literally.
                var pattern = "^" + Regex.Escape(placeholder).Replace(111111.ToString(), "(?<changeTime>[1-9]\\d*)").Replace(222222.ToString(), "(?<numberOfImages>[1-9]\\d*)") + "$";
                return new Regex(pattern, RegexOptions.Compiled);
            }

            /// <summary>
            /// Applies the Ethernet mode from the element to the general settings. It does nothing
            /// when the settings have no Ethernet object, when the mode attribute is missing, or
            /// when the mode is neither "static" nor "dhcp".
            /// </summary>
            public static void Ethernet(XElement ethernetElement, ISceneSettings sceneSettings)
            {
                var generalSettings = sceneSettings.GeneralSettings;
                if (generalSettings.Ethernet == null)
                {
                    return;
                }

                var modeAttribute = ethernetElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "mode"));
                if (modeAttribute == null)
                {
                    return;
                }

                // Static mode turns DHCP off and reads all three addresses, and any missing or
                // invalid one is stored as 0.
                if (string.Equals(modeAttribute?.Value, "static"))
                {
                    generalSettings.Ethernet.UseDhcp = false;
                    generalSettings.Ethernet.IpAddress = LoadIpv4(ethernetElement, "ip");
                    generalSettings.Ethernet.Gateway = LoadIpv4(ethernetElement, "gateway");
                    generalSettings.Ethernet.NetMask = LoadIpv4(ethernetElement, "netmask");
                }
                else if (string.Equals(modeAttribute?.Value, "dhcp"))
                {
                    // DHCP mode only sets the flag and leaves any stored addresses as they were.
                    generalSettings.Ethernet.UseDhcp = true;
                }
            }

            internal static uint LoadIpv4(XElement element, string name)
            {
                uint rval = 0;
                var ipNode = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name));
                if (ipNode != null)
                {
                    // The first part is parsed into b3_MSB and the last into b0_LSB. The value
                    // returned is the union's utemp once all four parts have parsed.
                    var ipArr = ipNode.Value.Split('.');
                    var union = new Union();
                    if (ipArr.Length == 4 &&
                        byte.TryParse(ipArr[0], out union.b3_MSB) &&
                        byte.TryParse(ipArr[1], out union.b2) &&
                        byte.TryParse(ipArr[2], out union.b1) &&
                        byte.TryParse(ipArr[3], out union.b0_LSB))
                    {
                        rval = union.utemp;
                    }
                }
                return rval;
            }

            /// <summary>
            /// This method parses each individual gauge.
            /// </summary>
            /// <param name="gaugeElement">The gauge element.</param>
            /// <returns>A new gauge element.</returns>
            public static LoadGaugeResult ParseGauge(XElement gaugeElement)
            {
                // Attributes set only their own fields, and unknown names are ignored.
                var retVal = new LoadGaugeResult();
                foreach (var gaugeAttribute in gaugeElement.Attributes())
                {
                    switch (gaugeAttribute.Name.LocalName)
                    {
                        case "range":
                            // Each ParsePoint call is given its own pair of numbers alongside the
                            // attribute text: range gets 0 and 100, and arc gets -179 and 180.
                            retVal.Range = Helper.ParsePoint(gaugeAttribute.Value, 0, 100);
                            break;
                        
                        case "arc":
                            retVal.Arc = Helper.ParsePoint(gaugeAttribute.Value, -179, 180);
                            break;

                        case "rotation":
                            // Only the exact lowercase "anticlockwise" gives anticlockwise
                            // rotation, and any other value gives clockwise.
                            retVal.RotationDirection = string.Equals(gaugeAttribute.Value, "anticlockwise") ? RotationType.AntiClockwise : RotationType.Clockwise;
                            break;

                        case "_needle_location":
                            retVal.NeedleLocation = Helper.ParsePoint(gaugeAttribute.Value, 0, 0);
                            break;

                        case "_crosshair_location":
                            retVal.CrossHairLocation = Helper.ParsePoint(gaugeAttribute.Value, 0, 0);
                            break;

                        case "number_of_rotations":
                            // A rotation count that fails to parse leaves NumberOfRotations at its
                            // default.
                            if (!int.TryParse(gaugeAttribute.Value, out var rotations))
                            {
                                break;
                            }

                            retVal.NumberOfRotations = rotations;
                            break;

                        case "_transparent":
                            // This comparison is case-sensitive, so only lowercase "true" sets the
                            // flag, unlike the colour and display range parsers, which ignore
                            // case.
                            retVal.Transparent = string.Equals(gaugeAttribute.Value, "true");
                            break;

                        case "needle":
                            retVal.NeedleImage = gaugeAttribute.Value;
                            break;

                        case "datasource":
                            retVal.DataSource = gaugeAttribute.Value;
                            break;

                        case "name":
                            retVal.Name = gaugeAttribute.Value;
                            break;

                        case "_size":
                            retVal.Size = Helper.ParseSize(gaugeAttribute.Value);
                            break;

                        case "_needlesize":
                            retVal.NeedleSize = Helper.ParseSize(gaugeAttribute.Value);
                            break;
                    }
                }

                return retVal;
            }
        }
    }
}
