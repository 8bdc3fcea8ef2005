/*
 * Checks whether the current scene fits the fixed layout that the online scene creator accepts,
 * and runs only when a registered function is present and the user agrees at a prompt. IsOk runs
 * six private checks in a set order, passing each the same error StringBuilder and the list of
 * accepted elements by ref. Each check appends error text and adds the elements it recognises to
 * that list. Several checks also change elements as they go (bar and gauge ranges, needle setup,
 * text formatting, image SaveName) even if the scene later fails, and some ask further yes/no
 * questions. Settings, the scene canvas and PiP properties are read from
 * Application.Current.Resources.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Provides some static methods for checking a scene is compatible with the online scene creator.
    /// </summary>
    static class OnlineSceneCreator
    {
        /// <summary>
        /// Returns true without checking anything when the FourcService function is not registered
        /// or the user answers No; in both cases isForOnlineSceneCreator stays false. Otherwise the
        /// result is true only when no check wrote any error text.
        /// </summary>
        internal static bool IsOk(ObservableCollection<Element> availableElements, out bool isForOnlineSceneCreator)
        {
            bool sceneIsOk = true;
            isForOnlineSceneCreator = false;

            // The registration test runs before any dialog, so unregistered installs never see the
            // query.
            if (RegisteredFunctions.IsRegistered(Racelogic.Permissions.RegisteredFunction.FourcService))
            {
                // Yes is the default button, so pressing Enter starts the check.
                if (MessageBox.Show("Check scene for online scene creator?", "Query", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    isForOnlineSceneCreator = true;
                    List<Element> onlineSceneElements = new List<Element>();
                    StringBuilder error = new StringBuilder();

                    // The customer lock is only reported here; the remaining checks still run so
                    // that every problem is listed in one message.
                    if (((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Customer == CustomerLock.DormevioDemon)
                    {
                        error.AppendLine("Cannot create scene with Demon settings enabled.");
                    }

                    // Each check adds the elements it claims to onlineSceneElements; the
                    // extra-element test below depends on all six having run first.
                    CheckForGpsSpeed(availableElements, ref error, ref onlineSceneElements);
                    CheckForGForce(availableElements, ref error, ref onlineSceneElements);
                    CheckForPiP(availableElements, ref error, ref onlineSceneElements);
                    CheckForLapTiming(availableElements, ref error, ref onlineSceneElements);
                    CheckForCan(availableElements, ref error, ref onlineSceneElements);
                    CheckForImages(availableElements, ref error, ref onlineSceneElements);

                    // Extra elements are looked for only when the scene has no other errors. The
                    // test compares counts only, so an element added by two checks counts twice in
                    // onlineSceneElements.
                    if (string.IsNullOrEmpty(error.ToString()) && availableElements.Count != onlineSceneElements.Count)
                    {
                        error.AppendLine("Scene contains extra elements");
                        int index = 0;
                        // The names listed come from the SceneCanvas resource's own
                        // AvailableElements, not from the availableElements argument passed in.
                        foreach (Element elem in ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.Where((Element e) => { return !onlineSceneElements.Contains(e); }))
                        {
                            error.AppendLine(elem.SaveName);
                            // index is 0 only on the first pass, so only the first extra element
                            // becomes the canvas's selected element.
                            if (index++ == 0)
                            {
                                ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).SelectedElement = elem;
                            }
                        }
                    }

                    // Any text at all in the builder, including text added with Append and no
                    // newline, marks the scene as failed.
                    sceneIsOk = string.IsNullOrEmpty(error.ToString());

                    if (!sceneIsOk)
                    {
                        // Each Insert goes in at position 0, so the last one ends up first: the
                        // heading line, then two newlines, then the collected errors.
                        error.Insert(0, Environment.NewLine);
                        error.Insert(0, Environment.NewLine);
                        error.Insert(0, "Scene not compatible with online scene creator");
                        MessageBox.Show(error.ToString());
                    }
                }
            }

            // sceneIsOk starts as true, so skipping the check counts as a pass.
            return sceneIsOk;
        }

        /// <summary>
        /// Checks the can.
        /// </summary>
        /// <param name="availableElements">Available elements.</param>
        /// <param name="error">Error.</param>
        /// <param name="onlineSceneElements">Online scene elements.</param>
        private static void CheckForCan(ObservableCollection<Element> availableElements, ref StringBuilder error, ref List<Element> onlineSceneElements)
        {
            // The CAN signal list comes from the shared CanSettings resource, not from the scene
            // elements.
            CanSettings canSettings = (CanSettings)Application.Current.Resources["CanSettings"];
            bool multipleSignalSourcesError = false;
            bool multipleBrakeSignals = false;
            bool canChannelsAreCorrect = true;

            // Exactly five CAN signals must be set up; any other count skips every per-signal test
            // and only lists the required channel names.
            if (canSettings.Signals.Count == 5)
            {
                foreach (CanSignal signal in canSettings.Signals)
                {
                    // Signals are accepted only from this one source string; the comparison is
                    // ordinal and case-sensitive.
                    if (string.Equals(signal.SignalSource, "VehicleDatabase->AiM->ECU Bridge"))
                    {
                        switch (signal.Name)
                        {
                            case "Gear":
                            case "Steering Angle":
                            case "Throttle Position":
                            case "Engine Speed":
                                break;
                            // Position and pressure are treated as one brake channel: the first
                            // one found sets multipleBrakeSignals and a second one adds the error.
                            case "Brake Position":
                            case "Brake Pressure":
                                if (multipleBrakeSignals)
                                {
                                    error.Append("Multiple brake signals in use");
                                }
                                multipleBrakeSignals = true;
                                break;
                            // An unlisted signal name adds an error but does not clear
                            // canChannelsAreCorrect, so such a signal still takes part in the
                            // element matching below.
                            default:
                                error.Append("Unrequired CAN channel in use " + signal.Name);
                                break;
                        }
                    }
                    else
                    {
                        // multipleSignalSourcesError makes sure this loop reports a foreign source
                        // only once, however many signals come from other sources.
                        if (!multipleSignalSourcesError)
                        {
                            canChannelsAreCorrect = false;
                            multipleSignalSourcesError = true;
                            error.Append("Only signals from AiM ECU Bridge are allowed");
                        }
                    }
                }

                // Finds any signal from another source; the break stops after the first one, so
                // this loop appends its message at most once.
                foreach (Settings.CanSignal signal in canSettings.Signals.Where((Settings.CanSignal c) => { return !string.Equals(c.SignalSource, "VehicleDatabase->AiM->ECU Bridge"); }))
                {
                    canChannelsAreCorrect = false;
                    error.Append("Only signals from AiM ECU Bridge are allowed");
                    break;
                }

                // Elements are matched to signals only when every signal comes from the allowed
                // source.
                if (canChannelsAreCorrect)
                {
                    foreach (CanSignal signal in canSettings.Signals)
                    {
                        // From here canChannelsAreCorrect is reused to mean that at least one
                        // element shows this signal; it is reset for each signal and set again for
                        // each match.
                        canChannelsAreCorrect = false;
                        // Elements are matched by comparing each element's parameter with the
                        // signal using ==, so one signal can match several elements and each of
                        // them is checked and added.
                        foreach (Element element in availableElements.Where((Element e) => { return e.Parameter.Parameter == signal; }))
                        {
                            switch (signal.Name)
                            {
                                case "Throttle Position":
                                case "Brake Position":
                                case "Brake Pressure":
                                    BarElement barElement = element as BarElement;
                                    if (barElement != null)
                                    {
                                        // A single bar is forced to a 0 to 100 range; any other
                                        // bar count is reported and the ranges are left alone.
                                        if (barElement.Bars.Count == 1)
                                        {
                                            barElement.Bars[0].Range.Minimum = 0.0;
                                            barElement.Bars[0].Range.Maximum = 100.0;
                                        }
                                        else
                                        {
                                            error.AppendLine("Unexpected number of bars for " + signal.Name + ".");
                                        }
                                    }
                                    else
                                    {
                                        error.AppendLine("Unexpected element type for " + signal.Name + ".");
                                    }

                                    break;
                                case "Steering Angle":
                                    GaugeElement gaugeElement = element as GaugeElement;
                                    if (gaugeElement != null)
                                    {
                                        // The range spans 2160 degrees, which matches the six
                                        // turns set below: 6 × 360 = 2160.
                                        gaugeElement.Range.Minimum = -1080.0;
                                        gaugeElement.Range.Maximum = 1080.0;

                                        if (gaugeElement.Needle != null)
                                        {
                                            gaugeElement.Needle.Rotation = RotationType.Clockwise;
                                            // Starting the needle minimum at -1079 rather than
                                            // -1080 keeps it one unit inside the gauge range.
                                            gaugeElement.Needle.NumberOfRotations = 6;
                                            /// Offset slightly to avoid needle flipping.
                                            gaugeElement.Needle.SetMinimum.Execute(-1079);
                                            gaugeElement.Needle.SetMaximum.Execute(1080);
                                        }
                                    }
                                    else
                                    {
                                        error.AppendLine("Unexpected element type for " + signal.Name + ".");
                                    }

                                    break;
                                case "Engine Speed":
                                    TextElement textElement = element as TextElement;
                                    if (textElement != null)
                                    {
                                        // A text element with fewer than four integer places is
                                        // reported, but its format is still changed below.
                                        if (textElement.FormatOptions.IntegerPlaces < 4)
                                        {
                                            error.AppendLine(signal.Name + " text element must have at least four integer places.");
                                        }

                                        // These format changes are made whether or not the place
                                        // count passed.
                                        textElement.FormatOptions.AlwaysSigned = false;
                                        textElement.FormatOptions.DecimalPlaces = 0;
                                    }
                                    else if (element is GaugeElement)
                                    {
                                        if (MessageBox.Show("Has the engine speed gauge range been configured to match the values shown on the background image?",
                                            "Query", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                        {
                                            error.AppendLine("Engine speed gauge range must be configured.");
                                        }
                                    }
                                    else
                                    {
                                        error.AppendLine("Unexpected element type for " + signal.Name + ".");
                                    }

                                    break;
                                case "Gear":
                                    RangeElement rangeElement = element as RangeElement;
                                    if (rangeElement != null)
                                    {
                                        // Seven ranges are accepted without asking; for any other
                                        // count the user is asked to confirm. The message shows
                                        // Count - 1, so with 8 ranges it says 7.
                                        if (rangeElement.AvailableRanges.Count != 7)
                                        {
                                            // A Yes answer accepts the range element as it is;
                                            // only No adds an error.
                                            if (MessageBox.Show("The gear range element has " + (rangeElement.AvailableRanges.Count - 1) + " ranges defined.  Is this correct?",
                                                "Query", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                            {
                                                error.AppendLine("Gear range element has incorrect number of ranges defined.");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        error.AppendLine("Unexpected element type for " + signal.Name + ".");
                                    }

                                    break;
                            }

                            // Every matched element is added, including ones that added an error
                            // above and ones whose signal name has no case in the switch.
                            onlineSceneElements.Add(element);
                            canChannelsAreCorrect = true;
                        }

                        // No element at all for this signal reports it by name; the signal loop
                        // then goes on to the next signal.
                        if (!canChannelsAreCorrect)
                        {
                            error.AppendLine("No element using CAN " + signal.Name);
                        }
                    }
                }
            }
            else
            {
                // The five names listed here match the ones the switch above accepts, apart from
                // Brake Pressure, which may stand in for Brake Position.
                error.AppendLine("Invalid number of CAN channels");
                error.AppendLine("Online scene creator requires five CAN channels");
                error.AppendLine("Gear");
                error.AppendLine("Steering Angle");
                error.AppendLine("Throttle Position");
                error.AppendLine("Engine Speed");
                error.AppendLine("Brake Position");
            }
        }

        /// <summary>
        /// Checks the GForce.
        /// </summary>
        /// <param name="availableElements">Available elements.</param>
        /// <param name="error">Error.</param>
        /// <param name="onlineSceneElements">Online scene elements.</param>
        private static void CheckForGForce(ObservableCollection<Element> availableElements, ref StringBuilder error, ref List<Element> onlineSceneElements)
        {
            bool foundGForce = false;
            // The && stops early, so the parameter is cast to GpsParameterSourceType only for
            // elements whose source is Gnss.
            IEnumerable<Element> gBallElements = availableElements.Where((Element e) => { return e.Parameter.ParameterSource == ParameterSourceType.Gnss && (GpsParameterSourceType)e.Parameter.Parameter == GpsParameterSourceType.ComboG; });

            foreach (Element element in gBallElements)
            {
                foundGForce = true;
                onlineSceneElements.Add(element);
            }

            // The GBallElement cast is reached only after ElementType equals GBall, so other
            // element types are never cast. An element that matches both queries is added once by
            // each loop.
            IEnumerable<Element> gBallOutlineElements = availableElements.Where((Element e) =>
            {
                return e.ElementType == ElementType.GBall && (GpsParameterSourceType)((GBallElement)e).XAxis.Parameter.Parameter == GpsParameterSourceType.LongitudinalAcceleration
                && (GpsParameterSourceType)((GBallElement)e).YAxis.Parameter.Parameter == GpsParameterSourceType.LateralAcceleration;
            });

            foreach (Element element in gBallOutlineElements)
            {
                foundGForce = true;
                onlineSceneElements.Add(element);
            }

            // Either kind of element is enough; the error is added only when both queries are
            // empty.
            if (!foundGForce)
            {
                error.AppendLine("No G-Ball or GPS Combined G element");
            }
        }

        /// <summary>
        /// Checks the GPS speed.
        /// </summary>
        /// <param name="availableElements">Available elements.</param>
        /// <param name="error">Error.</param>
        /// <param name="onlineSceneElements">Online scene elements.</param>
        private static void CheckForGpsSpeed(ObservableCollection<Element> availableElements, ref StringBuilder error, ref List<Element> onlineSceneElements)
        {
            bool errorsFound = false;
            List<ElementType> kilometersPerHourElements = new List<ElementType>();
            List<ElementType> milesPerHourElements = new List<ElementType>();
            // Only GNSS speed elements are considered, and only those in km/h or mph are counted
            // and added; speed elements in other units are left unclaimed.
            IEnumerable<Element> gpsSpeedElements = availableElements.Where((Element e) => { return e.Parameter.ParameterSource == ParameterSourceType.Gnss && (GpsParameterSourceType)e.Parameter.Parameter == GpsParameterSourceType.Speed; });

            foreach (Element element in gpsSpeedElements)
            {
                // The lists store element types, not elements, so the next step can compare the
                // mix of types between the two units.
                if (element.Parameter.SpeedUnits == Racelogic.DataSource.SpeedUnit.Kilometer)
                {
                    kilometersPerHourElements.Add(element.ElementType);
                    onlineSceneElements.Add(element);
                }
                else if (element.Parameter.SpeedUnits == Racelogic.DataSource.SpeedUnit.Miles)
                {
                    milesPerHourElements.Add(element.ElementType);
                    onlineSceneElements.Add(element);
                }
            }

            // This branch requires equal, non-zero counts; the types are then compared as
            // multisets.
            if (kilometersPerHourElements.Count > 0 && kilometersPerHourElements.Count == milesPerHourElements.Count)
            {
                // List.Remove deletes only the first match. Example: km/h [Gauge, Text] and mph
                // [Text, Text]: removing Gauge does nothing, removing Text leaves [Text], so an
                // error is reported.
                foreach (ElementType elementType in kilometersPerHourElements)
                {
                    milesPerHourElements.Remove(elementType);
                }

                // Anything left over means the two units use a different mix of element types.
                if (milesPerHourElements.Count != 0)
                {
                    errorsFound = true;
                    error.AppendLine("GPS speed km/h and mph elements must be of the same type.");
                }
            }
            else
            {
                // Reached when the counts differ or both are zero. With zero of both, the km/h and
                // mph messages are added but not the count message, because 0 equals 0.
                if (kilometersPerHourElements.Count == 0)
                {
                    errorsFound = true;
                    error.AppendLine("No GPS speed km/h element.");
                }

                if (milesPerHourElements.Count == 0)
                {
                    errorsFound = true;
                    error.AppendLine("No GPS speed mph element.");
                }

                // Example: two km/h and one mph element add only this message, since neither list
                // is empty.
                if (kilometersPerHourElements.Count != milesPerHourElements.Count)
                {
                    errorsFound = true;
                    error.AppendLine("There must be the same number of speed km/h and speed mph elements.");
                }
            }

            // The user is asked only when the speed elements passed every other rule and at least
            // one km/h element is a gauge.
            if (!errorsFound && kilometersPerHourElements.Contains(ElementType.Gauge))
            {
                if (MessageBox.Show("Have the speed gauge ranges been configured to match the values shown on the background image?",
                    "Query", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    error.AppendLine("Speed gauge ranges must be configured.");
                }
            }
        }

        /// <summary>
        /// Checks the logo and other static images.
        /// </summary>
        /// <param name="availableElements">Available elements.</param>
        /// <param name="error">Error.</param>
        /// <param name="onlineSceneElements">Online scene elements.</param>
        private static void CheckForImages(ObservableCollection<Element> availableElements, ref StringBuilder error, ref List<Element> onlineSceneElements)
        {
            int logoImagesFound = 0;
            Element logoImage = null;
            bool topLeft = true;

            // A logo is an Image element whose bounding box does not overlap or touch any other
            // element in the scene, images included.
            foreach (Element tempLogo in availableElements.Where((Element l) => { return l.ElementType == ElementType.Image; }))
            {
                // topLeft is reset for each candidate and ends true only if every other element is
                // skipped by one of the four tests below.
                topLeft = true;

                foreach (Element element in availableElements.Where((Element e) => { return e != tempLogo; }))
                {
                    // The four tests skip an element that lies wholly left, right, above or below
                    // the candidate. They use strict comparisons, so a shared edge counts as
                    // overlap: a right edge at X 100 against a candidate at X 100 is not skipped.
                    if (element.Location.X + element.Size.Width < tempLogo.Location.X)
                    {
                        continue;
                    }

                    if (element.Location.X > tempLogo.Location.X + tempLogo.Size.Width)
                    {
                        continue;
                    }

                    if (element.Location.Y + element.Size.Height < tempLogo.Location.Y)
                    {
                        continue;
                    }

                    if (element.Location.Y > tempLogo.Location.Y + tempLogo.Size.Height)
                    {
                        continue;
                    }

                    // One overlapping element is enough to rule the candidate out, so the inner
                    // loop stops here.
                    topLeft = false;
                    break;
                }

                if (topLeft)
                {
                    ++logoImagesFound;
                    if (logoImage == null)
                    {
                        logoImage = tempLogo;
                    }
                }
            }

            // Exactly one isolated image is needed. With two or more the first one found is kept
            // in logoImage, but only the error is reported.
            if (logoImagesFound != 1)
            {
                error.AppendLine(logoImagesFound == 0 ? "No logo element" : "Multiple logo elements found");
            }
            else
            {
                onlineSceneElements.Add(logoImage);
                // The logo's SaveName is overwritten with a fixed name as soon as it is accepted.
                logoImage.SaveName = "logo";

                // Every other image must enclose an element with a known parameter source. Images
                // that enclose nothing are not added, so the extra-element test in IsOk reports
                // them.
                foreach (Element image in availableElements.Where((Element i) => { return i.ElementType == ElementType.Image && i != logoImage; }))
                {
                    bool isAssociatedWithParameter = false;
                    foreach (Element element in availableElements.Where((Element e) => { return e != logoImage && e != image; }))
                    {
                        // These four tests are the reverse of the overlap test: an element is used
                        // only if its box lies wholly inside the image's box, edges included.
                        if (element.Location.X < image.Location.X)
                        {
                            continue;
                        }

                        if (element.Location.X + element.Size.Width > image.Location.X + image.Size.Width)
                        {
                            continue;
                        }

                        if (element.Location.Y < image.Location.Y)
                        {
                            continue;
                        }

                        if (element.Location.Y + element.Size.Height > image.Location.Y + image.Size.Height)
                        {
                            continue;
                        }

                        // The image takes its SaveName from the source of the first enclosed
                        // element that matches, and is then added as accepted.
                        switch (element.Parameter.ParameterSource)
                        {
                            case ParameterSourceType.Gnss:
                                image.SaveName = "GPS " + element.Parameter.Parameter.ToString();
                                onlineSceneElements.Add(image);
                                isAssociatedWithParameter = true;
                                break;
                            case ParameterSourceType.Can:
                                image.SaveName = "CAN " + ((CanSignal)element.Parameter.Parameter).Name;
                                onlineSceneElements.Add(image);
                                isAssociatedWithParameter = true;
                                break;
                            case ParameterSourceType.LapTiming:
                                image.SaveName = "LapTiming";
                                onlineSceneElements.Add(image);
                                isAssociatedWithParameter = true;
                                break;
                            // An enclosed element from another source adds an error and the search
                            // goes on, so one image can add several such errors before a matching
                            // element is found.
                            default:
                                error.Append("Image - " + image.SaveName + " not associated with expected parameter");
                                break;
                        }

                        if (isAssociatedWithParameter)
                        {
                            // After an image is named, only these two names pass quietly; any
                            // other name shows a notice box but adds no error.
                            if (string.Equals(image.SaveName, "LapTiming") || string.Equals(image.SaveName, "GPS ComboG"))
                            {
                                // Check OK
                            }
                            else
                            {
                                MessageBox.Show("Unexpected image : " + image.SaveName + Environment.NewLine + "Will need to modify GenerateOnlineSceneCreatorThumbnailImages()");
                            }

                            // Only the first matching enclosed element names the image; others
                            // inside it are ignored.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the lap timing.
        /// </summary>
        /// <param name="availableElements">Available elements.</param>
        /// <param name="error">Error.</param>
        /// <param name="onlineSceneElements">Online scene elements.</param>
        private static void CheckForLapTiming(ObservableCollection<Element> availableElements, ref StringBuilder error, ref List<Element> onlineSceneElements)
        {
            bool foundTrack = false;
            // Every track element is accepted, and each one that does not auto-detect adds its own
            // error.
            foreach (Element trackMapElement in availableElements.Where((Element e) => { return e.ElementType == ElementType.Track; }))
            {
                foundTrack = true;
                onlineSceneElements.Add(trackMapElement);

                // The cast relies on each element of type Track being a TrackElement.
                if (!((TrackElement)trackMapElement).AutoDetect)
                {
                    error.AppendLine("Track map must be set to auto detect");
                }
            }

            if (!foundTrack)
            {
                error.AppendLine("No track element");
            }

            bool foundLapTiming = false;
            // Any element whose parameter source is lap timing is accepted, whatever its element
            // type.
            foreach (Element lapTimingElement in availableElements.Where((Element e) => { return e.Parameter.ParameterSource == ParameterSourceType.LapTiming; }))
            {
                foundLapTiming = true;
                onlineSceneElements.Add(lapTimingElement);
            }

            if (!foundLapTiming)
            {
                error.AppendLine("No Lap timing elements");
            }
        }

        /// <summary>
        /// Checks the picture in picture.
        /// </summary>
        /// <param name="availableElements">Available elements.</param>
        /// <param name="error">Error.</param>
        /// <param name="onlineSceneElements">Online scene elements.</param>
        private static void CheckForPiP(ObservableCollection<Element> availableElements, ref StringBuilder error, ref List<Element> onlineSceneElements)
        {
            bool foundSmallPiPElement = false;
            bool foundMoreThanOnePiP = false;
            // The foreach casts each PiP element to PictureInPictureElement.
            foreach (PictureInPictureElement pipElement in availableElements.Where((Element p) => { return p.ElementType == ElementType.PiP; }))
            {
                // Every PiP element is added, including ones that also add an error below.
                onlineSceneElements.Add(pipElement);

                if (!foundSmallPiPElement)
                {
                    // Only a PiP element with Index 2 can meet the requirement, and the first one
                    // found is the one checked for being enabled and for the camera mode.
                    if (pipElement.Index == 2)
                    {
                        foundSmallPiPElement = true;

                        if (!pipElement.IsEnabled)
                        {
                            error.AppendLine("PiP element is not enabled");
                        }

                        if (((PictureInPictureProperties)Application.Current.Resources["PictureInPictureProperties"]).CameraMode != CameraModeType.PictureInPicture)
                        {
                            error.AppendLine("Camera mode must be picture in picture");
                        }
                    }
                }
                else if (!foundMoreThanOnePiP)
                {
                    // The error is added only for PiP elements met after the Index 2 one, and only
                    // once. Example: with indexes 1, 2 and 3 in that order, index 1 adds nothing
                    // and index 3 adds this error.
                    foundMoreThanOnePiP = true;
                    error.AppendLine("Scene can only contain one PiP element");
                }
            }

            // A scene whose PiP elements all have an index other than 2 gets this error even
            // though those elements were added above.
            if (!foundSmallPiPElement)
            {
                error.AppendLine("No PiP element");
            }
        }
    }
}
