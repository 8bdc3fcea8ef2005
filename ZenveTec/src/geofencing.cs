/*
 * Manages the list of geofence regions and the two commands that edit it. LoadRegions opens a KML
 * file. When loading completes, it adds each polygon with 3 to 19 points under a unique name until
 * the region limit is reached. ClearRegions removes one region or all of them. Any change to the
 * Regions collection sets HasChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls;
using Racelogic.Core;
using Racelogic.Core.MindTouch;
using Racelogic.Core.Win;
using Racelogic.FileRoutines;
using Racelogic.FileRoutines.Win;
using ZenveTec.Properties;

namespace ZenveTec
{
    public class GeoFencing : Settings.GeoFencing
    {
        /// <summary>
        /// Limit used by CanAddRegions, by the import loop, and in the message shown when the
        /// import stops early.
        /// </summary>
        private const int MaxRegions = 8;

        internal GeoFencing()
        {
            LoadRegions = new Racelogic.Core.Win.RacelogicCommand(ExecuteAddRegions, CanAddRegions);
            ClearRegions = new Racelogic.Core.Win.RacelogicCommand(ExecuteClearRegions, CanClearRegions);
            Regions.CollectionChanged += (s, e) => { HasChanged = true; };
        }

        public System.Windows.Input.ICommand ClearRegions { get; private set; }
        public System.Windows.Input.ICommand LoadRegions { get; private set; }

        private bool CanAddRegions(object param)
        {
            return Regions.Count < MaxRegions;
        }

        private bool CanClearRegions(object param)
        {
            return Regions.Count > 0;
        }

        private void ExecuteAddRegions(object param)
        {
            Racelogic.FileRoutines.Win.KmlFile.Load(KmlFile_LoadComplete);
        }

        private void KmlFile_LoadComplete(Racelogic.FileRoutines.KmlFile.LoadCompleteEventArgs e)
        {
            string name = string.Empty;
            if (e.Data != null)
            {
                bool reachedMaxRegions = false;
                // Polygons with fewer than 3 or more than 19 points are skipped without a message.
                foreach (var region in e.Data.Where(r => r.Data.Count >= 3 && r.Data.Count < 20))
                {
                    if (Regions.Count >= MaxRegions)
                    {
                        reachedMaxRegions = true;
                        break;
                    }
                    name = Settings.CanSettings.RemoveInvalidXmlCharacters(region.Name);
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        // A name that is empty after invalid XML characters are removed falls back
                        // to "region_1" and still goes through the uniqueness check.
                        name = "region_1";
                    }
                    bool uniqueName = false;
                    // Repeats until no existing region has exactly this name, compared
                    // case-sensitively. Examples: "Track" taken gives "Track_1"; "Track_1" taken
                    // gives "Track_2"; "Lap_A" taken gives "Lap_A_1"; "Track_" taken gives
                    // "Track_1".
                    while (!uniqueName)
                    {
                        uniqueName = true;
                        foreach (var r in Regions.Where(r => string.Equals(name, r.Name)))
                        {
                            uniqueName = false;
                            int ix = name.LastIndexOf('_');
                            if (ix < 0 || ix == name.Length - 1)
                            {
                                name += name.EndsWith("_") ? "1" : "_1";
                            }
                            else
                            {
                                int number;
                                if (int.TryParse(name.Remove(0, ix + 1), out number))
                                {
                                    name = name.Substring(0, ix);
                                }
                                else
                                {
                                    number = 0;
                                }
                                number++;
                                name += "_" + number.ToString();
                            }
                            // Leaves the inner loop after the first clash so the changed name is
                            // checked again against every region.
                            break;
                        }
                    }
                    Regions.Add(new KmlData(name, region.Data));
                }

                // The message is shown once, after the loop, and regions added before the limit
                // was hit are kept.
                if (reachedMaxRegions)
                {
                    ThemedMessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(ZenveTec.Properties.Resources.GeoFenceRegionLimitReached, MaxRegions));
                }
            }
        }

        private void ExecuteClearRegions(object param)
        {
            // A null parameter clears every region. A KmlData that is not in the list, or any
            // other parameter, does nothing.
            if (param == null)
            {
                Regions.Clear();
            }
            else if (param is KmlData region && Regions.Contains(region))
            {
                Regions.Remove(region);
            }
        }
    }
}
