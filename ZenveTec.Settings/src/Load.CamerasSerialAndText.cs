/*
 * Reads camera, heart-rate, image, shape, serial, text and track-map settings out of XML elements,
 * matching element and attribute names by local name only, so namespaces are ignored. Most parsers
 * return a fresh result object; attributes that are missing or don't parse leave that property at
 * its initial value. LoadHd1CamSettings and Serial instead write straight into settings objects
 * the caller passes in. ParseDynamicText collects the format string, format function, alignment
 * and flags that SetTextFormatOptions takes, and ParseTrack hands fixed maps on to
 * ParseFixedTrackData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static partial class Load
        {
            /// <summary>
            /// Finds the picture-in-picture element whose Index matches the camera element's name
            /// suffix, then copies zoom, frame rate and mirror settings onto it. Each setting is
            /// applied only when its XML is present and readable, so the camera keeps its current
            /// value otherwise.
            /// </summary>
            private static void LoadHd1CamSettings(XElement cameraElement, PictureInPictureProperties pipProperties)
            {
                int cameraIndex;
                // The (camera N) element doesn't contain the index in an attribute
                if (cameraElement.Name.LocalName.Length > 3 && int.TryParse(cameraElement.Name.LocalName.Remove(0, 3), out cameraIndex))
                {
                    // The name suffix counts from zero while the picture-in-picture Index counts
                    // from one: a suffix of "0" becomes index 1, and a suffix of "2" becomes index
                    // 3.
                    cameraIndex++;
                    // If no element has this index, nothing is loaded and the camera XML is
                    // skipped without an error.
                    if (pipProperties.PictureInPictureElements.Any(p => p.Index == cameraIndex))
                    {
                        IPictureInPicture camera = pipProperties.PictureInPictureElements.First(p => p.Index == cameraIndex);
                        // The zoom attribute is optional; when it is present but can't be
                        // converted, the local function falls back to Medium rather than leaving
                        // the old value.
                        XAttribute zoom = cameraElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "zoom"));
                        if (zoom != null)
                        {
                            camera.FieldOfView = DecimalToFieldOfView(zoom.Value);
                        }
                        XElement format = cameraElement.Elements().FirstOrDefault(a => string.Equals(a.Name.LocalName, "format"));
                        if (format != null)
                        {
                            XAttribute fpsAttribute = format.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "fps"));
                            // The fps value must be an integer that is also a defined
                            // FramesPerSecondType value; for example "25" is used only if 25 is a
                            // member of that enum, and any other value leaves the frame rate
                            // unchanged.
                            if (fpsAttribute != null && int.TryParse(fpsAttribute.Value, out int fps) &&
                                Enum.IsDefined(typeof(FramesPerSecondType), fps))
                            {
                                camera.FramesPerSecond = (FramesPerSecondType)fps;
                            }
                        }

                        // Without a mirror element, or without a vertical attribute on it,
                        // ImageFlip is left as it was, even if horizontal is present.
                        XElement mirrorElement = cameraElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "mirror"));
                        if (mirrorElement != null)
                        {
                            VideoImageFlip? flipVertical = LoadImageFlip(mirrorElement, "vertical");
                            // Save.SaveHd1CamSettings leaves horizontal out when vertical is ON (a
                            // flip of both), so a missing horizontal takes the vertical value.
                            VideoImageFlip? flipHorizontal = LoadImageFlip(mirrorElement, "horizontal") ?? flipVertical;

                            if (flipVertical.HasValue)
                            {
                                // Auto is decided by the vertical value alone, so the horizontal
                                // value doesn't matter in this case.
                                if (flipVertical == VideoImageFlip.Auto)
                                {
                                    camera.ImageFlip = ImageFlipOption.Auto;
                                    // Returning here ends the whole method; ImageFlip is the last
                                    // setting applied, so nothing is skipped.
                                    return;
                                }

                                if (flipHorizontal.HasValue)
                                {
                                    // Searches every ImageFlipOption for the one whose horizontal
                                    // and vertical pair from GetImageFlip equals the loaded pair.
                                    // The first match wins, and if no option matches, ImageFlip
                                    // keeps its previous value.
                                    foreach (ImageFlipOption imageFlipOption in Enum.GetValues(typeof(ImageFlipOption)).Cast<ImageFlipOption>())
                                    {
                                        (VideoImageFlip horizontal, VideoImageFlip vertical) = imageFlipOption.GetImageFlip();
                                        if (horizontal == flipHorizontal && vertical == flipVertical)
                                        {
                                            camera.ImageFlip = imageFlipOption;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Converts the zoom text to a ushort with the fixed-point helper and uses it only
                // if it is a defined FieldOfView value. Any exception thrown during conversion is
                // swallowed.
                FieldOfView DecimalToFieldOfView(string zoomText)
                {
                    try
                    {
                        ushort zoomUshort = Helper.FixedPointConverter.StringS7_8ToUInt16(zoomText);
                        if (Enum.IsDefined(typeof(FieldOfView), zoomUshort))
                        {
                            return (FieldOfView)zoomUshort;
                        }
                    }
                    catch
                    {
                        // Ignored
                    }

                    // Reached when the text can't be converted, when the converter throws, or when
                    // the number is not a defined FieldOfView, so a bad zoom always yields Medium.
                    return FieldOfView.Medium;
                }

                // Returns null when the named attribute is absent, which lets the caller tell "not
                // written" apart from an explicit flip value; otherwise it returns whatever
                // LoadVideoImageFlip yields for the text.
                VideoImageFlip? LoadImageFlip(XElement mirrorElement, string name)
                {
                    XAttribute flipAttribute = mirrorElement.Attributes().FirstOrDefault(e => string.Equals(e.Name.LocalName, name));
                    return flipAttribute != null ? Load.LoadVideoImageFlip(flipAttribute.Value) : default(VideoImageFlip?);
                }
            }

            /// <summary>
            /// Reads only the datasource and _transparent attributes and ignores all others;
            /// properties whose attribute is absent keep their initial values.
            /// </summary>
            public static LoadHeartRateResult ParseHeartRate(XElement heartRate)
            {
                LoadHeartRateResult result = new LoadHeartRateResult();

                foreach (XAttribute attribute in heartRate.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "datasource":
                            {
                                result.DataSource = attribute.Value;
                                break;
                            }
                        case "_transparent":
                            {
                                // Only "true" in any letter case counts as transparent; any other
                                // text, such as "1" or "yes", gives false.
                                result.IsTransparent = string.Equals(attribute.Value, "true", StringComparison.OrdinalIgnoreCase);
                                break;
                            }
                    }
                }

                return result;
            }

            /// <summary>
            /// Takes the name from the outer element and the aspect-ratio flag from its first image
            /// child. If there is no image child, only the name is filled.
            /// </summary>
            public static LoadImageResult ParseImageElement(XElement staticImage)
            {
                LoadImageResult result = new LoadImageResult();
                foreach (XAttribute attribute in staticImage.Attributes())
                {
                    if (string.Equals(attribute.Name.LocalName, "name"))
                    {
                        result.Name = attribute.Value;
                    }
                }

                XElement imageElement = staticImage.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "image"));
                if (imageElement != null)
                {
                    foreach (XAttribute attribute in imageElement.Attributes())
                    {
                        // bool.TryParse accepts "true" or "false" in any letter case; other text
                        // leaves MaintainAspectRatio at its initial value.
                        if (string.Equals(attribute.Name.LocalName, "maintainaspectratio") && bool.TryParse(attribute.Value, out bool maintainAspectRatio))
                        {
                            result.MaintainAspectRatio = maintainAspectRatio;
                        }
                    }
                }


                return result;
            }

            /// <summary>
            /// Reads the name from the outer element, then the drawing properties from the first
            /// simple_shape child. Each property is set only when its attribute parses.
            /// </summary>
            public static LoadShapeResult ParseShapeElement(XElement staticImage)
            {
                LoadShapeResult result = new LoadShapeResult();
                foreach (XAttribute attribute in staticImage.Attributes())
                {
                    if (string.Equals(attribute.Name.LocalName, "name"))
                    {
                        result.Name = attribute.Value;
                    }
                }

                XElement shapeElement = staticImage.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "simple_shape"));
                // A shape element without a simple_shape child still returns a result carrying
                // just the name.
                if (shapeElement == null)
                {
                    return result;
                }

                foreach (XAttribute attribute in shapeElement.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "shape":
                            {
                                // Enum.TryParse is case-sensitive in this overload, so the text
                                // must match the enum member spelling exactly (or be a number).
                                if (Enum.TryParse(attribute.Value, out ShapeType shape))
                                {
                                    result.Shape = shape;
                                }
                                break;
                            }
                        case "colour":
                            {
                                result.Colour = Helper.LoadColour(attribute.Value, ShapeElementDefaults.Colour);
                                break;
                            }
                        case "rotation":
                            {
                                if (Enum.TryParse(attribute.Value, out AngleOfRotationType angleOfRotation))
                                {
                                    result.AngleOfRotation = angleOfRotation;
                                }
                                break;
                            }
                        case "thickness":
                            {
                                // Thickness and corner radius are taken as any integer the text
                                // parses to; no range check is applied here.
                                if (int.TryParse(attribute.Value, out int lineThickness))
                                {
                                    result.LineThickness = lineThickness;
                                }
                                break;
                            }
                        case "direction":
                            {
                                if (Enum.TryParse(attribute.Value, out FillDirectionType lineDirection))
                                {
                                    result.LineDirection = lineDirection;
                                }

                                break;
                            }
                        // This attribute name is matched with a capital F, unlike the
                        // all-lower-case names around it; a lower-case "isfilled" falls through
                        // and is ignored.
                        case "isFilled":
                            {
                                if (bool.TryParse(attribute.Value, out bool isFilled))
                                {
                                    result.IsFilled = isFilled;
                                }
                                break;
                            }
                        case "cornerradius":
                            {
                                if (int.TryParse(attribute.Value, out int cornerRadius))
                                {
                                    result.CornerRadius = cornerRadius;
                                }

                                break;
                            }
                    }
                }

                return result;
            }

            /// <summary>
            /// Sets the serial application type from the mode attribute, then reads per-port buffer
            /// sizes from the oled and vbox children. When mode is absent, the type instead comes
            /// from whichever child has valid buffer sizes.
            /// </summary>
            public static void Serial(XElement serialElement, ISceneSettings sceneSettings)
            {
                // Maximum number of children that will be read: two when a mode attribute is
                // present and one without it. The else branch lowers it to one.
                int count = 2;
                SerialSettings serial = sceneSettings.GeneralSettings.Serial;
                XAttribute oledRemoteModeAttribute = serialElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "mode"));
                if (oledRemoteModeAttribute != null)
                {
                    switch (oledRemoteModeAttribute.Value)
                    {
                        case "none":
                            serial.SerialApplication = SerialApplicationType.None;
                            break;
                        case "vbox":
                            serial.SerialApplication = SerialApplicationType.VBoxComms;
                            break;
                        // Any mode text other than "none" or "vbox", including an empty value,
                        // selects Oled.
                        default:
                            serial.SerialApplication = SerialApplicationType.Oled;
                            break;
                    }
                }
                else
                {
                    // With no mode, the type starts as None and is raised only by a child with
                    // readable port settings.
                    serial.SerialApplication = SerialApplicationType.None;
                    count = 1;
                }

                // If there are more children than the limit (for example two children and no
                // mode), every child is ignored and only the application type set above remains.
                if (serialElement.Elements().Count() <= count)
                {
                    foreach (XElement element in serialElement.Elements())
                    {
                        switch (element.Name.LocalName)
                        {
                            case "oled":
                                {
                                    // A child whose buffer sizes don't both parse is skipped
                                    // entirely, so its port's sizes and the application type stay
                                    // unchanged.
                                    if (!LoadPortSettings(element, out int txBuffer, out int rxBuf))
                                    {
                                        continue;
                                    }

                                    // An explicit mode attribute takes priority; the child only
                                    // decides the type when mode was missing.
                                    if (oledRemoteModeAttribute == null)
                                    {
                                        serial.SerialApplication = SerialApplicationType.Oled;
                                    }

                                    serial.OledRxBufferSize = rxBuf;
                                    serial.OledTxBufferSize = txBuffer;
                                    break;
                                }
                            case "vbox":
                                {
                                    // Same rule as the oled case, written as a positive test
                                    // instead of a continue; with a mode present, the vbox sizes
                                    // are stored even if the mode is "none" or oled.
                                    if (LoadPortSettings(element, out int txBuffer, out int rxBuf))
                                    {
                                        if (oledRemoteModeAttribute == null)
                                        {
                                            serial.SerialApplication = SerialApplicationType.VBoxComms;
                                        }

                                        serial.VboxRxBufferSize = rxBuf;
                                        serial.VboxTxBufferSize = txBuffer;
                                    }
                                    break;
                                }
                        }
                    }
                }

            }

            /// <summary>
            /// Reads the txbuf_size and rxbuf_size attributes and returns true only when both exist
            /// and parse as integers.
            /// </summary>
            private static bool LoadPortSettings(XElement element, out int txBuf, out int rxBuf)
            {
                // Both outputs start at zero so they are assigned on every path. When the method
                // returns false, one of them may still hold a parsed value, so callers must ignore
                // both on false.
                txBuf = rxBuf = 0;
                XAttribute txBufAtt = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "txbuf_size"));
                XAttribute rxBufAtt = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "rxbuf_size"));

                // Evaluated left to right with short-circuiting: if tx is missing or bad, rx is
                // never read. For example, txbuf_size="512" with no rxbuf_size gives txBuf 512,
                // rxBuf 0 and false.
                return txBufAtt != null && int.TryParse(txBufAtt.Value, out txBuf) && rxBufAtt != null && int.TryParse(rxBufAtt.Value, out rxBuf);
            }

            /// <summary>
            /// Reads the attributes of a data-driven text element into a result marked as not
            /// static, and parses an optional altdisplay child through ParseAlternateDisplay,
            /// passing on the bins and callbacks.
            /// </summary>
            public static LoadTextResult ParseDynamicText(XElement textElement, List<VciBin> vciBins, ILoadCallbacks callbacks)
            {
                LoadTextResult result = new LoadTextResult { IsStaticLabel = false };
                XAttribute name = textElement.Attributes().FirstOrDefault(e => string.Equals(e.Name.LocalName, "name"));
                // A missing name becomes an empty string rather than null, unlike the other text
                // properties, which stay at their initial values.
                result.Name = name?.Value ?? string.Empty;

                foreach (XAttribute attribute in textElement.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "datasource":
                            {
                                result.DataSource = attribute.Value;
                                break;
                            }
                        case "_datasource":
                            {
                                result.ActualDataSource = attribute.Value;
                                break;
                            }
                        case "font":
                            {
                                result.Font = attribute.Value;
                                break;
                            }
                        case "justification":
                            {
                                // Only the exact value "middle_right" gives right alignment; every
                                // other justification, including unknown ones, maps to Left.
                                result.Align = string.Equals(attribute.Value, "middle_right") ? TextAlignmentType.Right : TextAlignmentType.Left;

                                break;
                            }
                        case "flags":
                            {
                                // flags="0x02" | flags ="0x02"
                                int flags;
                                // The value must start with a lower-case "0x" followed by hex
                                // digits: "0x02" gives 2 and "0x0C" gives 12, while "2", "0X02" or
                                // "0xZZ" all give 0.
                                if (!attribute.Value.StartsWith("0x") || !int.TryParse(attribute.Value.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out flags))
                                {
                                    flags = 0;
                                }
                                result.Flags = flags;
                                break;
                            }
                        case "fmtfn":
                            {
                                // fmtfn="valid_decimal" | fmtfn = "valid_decimal"
                                result.FormatFunction = attribute.Value;
                                // Strips the "valid_" prefix so that "valid_decimal" is stored as
                                // "decimal"; values without the prefix are kept as written.
                                if (result.FormatFunction.StartsWith("valid_"))
                                {
                                    result.FormatFunction = result.FormatFunction.Remove(0, "valid_".Length);
                                }
                                break;
                            }
                        case "fmtstr":
                            {
                                // fmtstr="%06.2f" | fmtstr = "%06.2f"
                                result.FormatString = attribute.Value;
                                break;
                            }
                    }
                }

                // Only the first altdisplay child is read; without one, AlternateDisplay keeps its
                // initial value.
                XElement altDisplay = textElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "altdisplay"));
                if (altDisplay != null)
                {
                    result.AlternateDisplay = ParseAlternateDisplay(altDisplay, vciBins, callbacks);
                }

                return result;
            }

            /// <summary>
            /// Builds a result marked as static that carries only the text and font attributes;
            /// alignment, flags and format fields keep their initial values.
            /// </summary>
            public static LoadTextResult ParseStaticText(XElement label)
            {
                LoadTextResult result = new LoadTextResult { IsStaticLabel = true };
                foreach (XAttribute attribute in label.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "text":
                            {
                                result.Text = attribute.Value;
                                break;
                            }
                        case "font":
                            {
                                result.Font = attribute.Value;
                                break;
                            }
                    }
                }

                return result;
            }

            /// <summary>
            /// Reads the trigger event, period and data source for a text element's alternate
            /// display. Each is set only when it parses or resolves, and other attributes are
            /// ignored.
            /// </summary>
            private static LoadTextAlternateDisplayResult ParseAlternateDisplay(XElement altDisplay, List<VciBin> vciBins, ILoadCallbacks callbacks)
            {
                LoadTextAlternateDisplayResult result = new LoadTextAlternateDisplayResult();

                foreach (XAttribute attribute in altDisplay.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "event":
                            {
                                // The event must carry the "laptiming." prefix, and the rest must
                                // name an AlternateDisplayTriggerEvent member exactly;
                                // "laptiming.X" is read as member X, and anything else leaves
                                // Trigger unset.
                                if (!attribute.Value.StartsWith("laptiming.") ||
                                    !Enum.TryParse(attribute.Value.Remove(0, "laptiming.".Length), out AlternateDisplayTriggerEvent triggerEvent))
                                {
                                    // Inside this switch, continue moves on to the next attribute,
                                    // which has the same effect as break here.
                                    continue;
                                }

                                result.Trigger = triggerEvent;
                                break;
                            }
                        case "period":
                            {
                                if (!double.TryParse(attribute.Value, out double period))
                                {
                                    continue;
                                }

                                // The stored period is the attribute value divided by 1000, so
                                // "1500" becomes 1.5. double.TryParse here uses the current
                                // culture.
                                result.Period = period / 1000;
                                break;
                            }
                        case "datasource":
                            {
                                // The data source is resolved through the callbacks with the text
                                // element type and the bins. With no callbacks, or when nothing is
                                // returned, Source stays unset.
                                IParameterProperties dataSource = callbacks == null ? null : callbacks.LoadDataSource(attribute.Value, ElementType.Text, vciBins);
                                if (dataSource != null)
                                {
                                    object parameter = dataSource.Parameter;
                                    // Only lap-timing parameters, or the GPS Speed parameter, are
                                    // kept as a source; any other parameter type, including other
                                    // GPS values, is dropped.
                                    switch (parameter)
                                    {
                                        case LapTimingParameterSourceType lapTimingSource:
                                            result.Source = lapTimingSource;
                                            break;
                                        case GpsParameterSourceType gpsSourceType when gpsSourceType == GpsParameterSourceType.Speed:
                                            result.Source = gpsSourceType;
                                            break;
                                    }
                                }
                                break;
                            }

                    }
                }

                return result;
            }

            #region Time, Lat/Long, Significant Figure etc.
            /// <summary>
            /// Applies the loaded alignment, flags and format to a formatting target. Alignment and
            /// the invalid-data setting are always written; known time and lat/long functions set
            /// only their format type, and all other functions derive sign, padding and digit
            /// counts from a printf-style format string.
            /// </summary>
            public static void SetTextFormatOptions(ITextFormatOptions target, string formatString, string formatFunction, TextAlignmentType align, int flags)
            {
                // Justification
                target.TextAlignment = align;

                // Flags
                target.DisplayInvalidDataAsZero = !( (flags & 0x04) == 0x04);

                // Checking specific function only add more for known that don't have to have format prepending
                // like time and latlong
                switch (formatFunction)
                {
                    // For time and location functions the format string is not read at all, and
                    // AlwaysSigned, padding and place counts are left untouched.
                    case "time_hms":
                        {
                            target.TimeFormat = TimeFormatType.HoursMinutesSeconds;
                            break;
                        }
                    case "time_hm":
                        {
                            target.TimeFormat = TimeFormatType.HoursMinutes;
                            break;
                        }
                    case "time_ms":
                        {
                            target.TimeFormat = TimeFormatType.MinutesSeconds;
                            break;
                        }
                    case "time_s":
                        {
                            target.TimeFormat = TimeFormatType.Seconds;
                            break;
                        }
                    // The lat and lng variants of each location function map to the same format
                    // type.
                    case "loc_dmsh_lat":
                    case "loc_dmsh_lng":
                        {
                            target.LatLongFormat = LatLongFormatType.DegMinSecHem;
                            break;
                        }
                    case "loc_dmh_lat":
                    case "loc_dmh_lng":
                        {
                            target.LatLongFormat = LatLongFormatType.DegMinHem;
                            break;
                        }
                    case "loc_dh_lat":
                    case "loc_dh_lng":
                        {
                            target.LatLongFormat = LatLongFormatType.DegHem;
                            break;
                        }
                    case "loc_msh_lat":
                    case "loc_msh_lng":
                        {
                            target.LatLongFormat = LatLongFormatType.MinSecHem;
                            break;
                        }
                    case "loc_mh_lat":
                    case "loc_mh_lng":
                        {
                            target.LatLongFormat = LatLongFormatType.MinHem;
                            break;
                        }
                    case "loc_dms":
                        {
                            target.LatLongFormat = LatLongFormatType.DegMinSec;
                            break;
                        }
                    case "loc_dm":
                        {
                            target.LatLongFormat = LatLongFormatType.DegMin;
                            break;
                        }
                    case "loc_d":
                        {
                            target.LatLongFormat = LatLongFormatType.Deg;
                            break;
                        }
                    case "loc_ms":
                        {
                            target.LatLongFormat = LatLongFormatType.MinSec;
                            break;
                        }
                    case "loc_m":
                        {
                            target.LatLongFormat = LatLongFormatType.Min;
                            break;
                        }
                    default:
                        {
                            // With no format string, the method returns having set only alignment
                            // and the invalid-data setting.
                            if (string.IsNullOrEmpty(formatString))
                            {
                                return;
                            }

                            // The first character is expected to be a %
                            formatString = formatString.Remove(0, 1);

                            // After the leading character is dropped, a "+" marks the value as
                            // always signed and is removed, so "%+06.2f" continues as "06.2f".
                            if (formatString.StartsWith("+"))
                            {
                                formatString = formatString.Remove(0, 1);
                                target.AlwaysSigned = true;
                            }
                            else
                            {
                                target.AlwaysSigned = false;
                            }

                            // A leading space selects space padding; any other character,
                            // including "0" or a digit, selects zero padding.
                            if (formatString.StartsWith(" "))
                            {
                                target.PadCharacter = PadCharacterType.Space;
                            }
                            else
                            {
                                target.PadCharacter = PadCharacterType.Zero;
                            }

                            // Remove before padding so padding works of digits
                            formatString = formatString.Remove(0, 1);

                            // Cuts off the conversion letters, keeping the width and precision:
                            // "6.2f" splits to "6.2" and an empty tail.
                            string[] splitFormat = formatString.Split(new[] { 'l', 'u', 'd', 'f', 'h' });

                            // If the width part isn't a number, the method stops here, but
                            // AlwaysSigned and PadCharacter have already been set.
                            if (splitFormat.Length == 0 || !double.TryParse(splitFormat[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double _))
                            {
                                return;
                            }

                            // Splits width from precision, so "6.2" gives "6" and "2", while "5"
                            // alone gives a single part and no decimals.
                            splitFormat = splitFormat[0].Split(new[] { '.' });

                            // The width must be an integer; otherwise integer and decimal places
                            // are left unchanged.
                            if (splitFormat.Length == 0 || !int.TryParse(splitFormat[0], out int totalPlaces))
                            {
                                return;
                            }

                            // Considering the sign where it is provided
                            if (target.AlwaysSigned)
                            {
                                // A forced sign takes one character of the total width, so
                                // "%+07.2f" leaves 7 - 1 = 6 before the point is counted.
                                totalPlaces--;
                            }

                            // Default there are no decimal places
                            int decimalPlaces = 0;
                            // Worked example for "%06.2f": the width is 6, minus 1 for the point
                            // gives 5, minus 2 decimals gives 3 integer places and 2 decimal
                            // places.
                            if (splitFormat.Length == 2)
                            {
                                // There is a decimal or period
                                // Subtract again for the .
                                totalPlaces--;
                                if (int.TryParse(splitFormat[1], out decimalPlaces))
                                {
                                    totalPlaces -= decimalPlaces;
                                }
                            }

                            // No lower bound is applied, so a format whose precision uses most of
                            // the width can yield zero or negative integer places.
                            target.IntegerPlaces = totalPlaces;
                            target.DecimalPlaces = decimalPlaces;
                            break;
                        }
                }
            }
            #endregion

            /// <summary>
            /// Builds a track-map result from the map element's type and its first marker point. It
            /// returns null when the type is missing or unknown, when no marker is found, when the
            /// marker has no image, or when a fixed map has no _trackdata child.
            /// </summary>
            public static LoadTrackResult ParseTrack(XElement map)
            {
                XAttribute typeProperty = map.Attributes().FirstOrDefault(a => string.Equals("type", a.Name.LocalName));

                // Null tells the caller that the map element couldn't be loaded at all, rather
                // than giving a partly filled result.
                if (typeProperty == null)
                {
                    return null;
                }

                TrackMapType trackMapType;
                switch (typeProperty.Value)
                {
                    case "fixed":
                        {
                            trackMapType = TrackMapType.Fixed;
                            break;
                        }
                    case "tracks_database":
                        {
                            trackMapType = TrackMapType.TracksDatabase;
                            break;
                        }
                    // Only "fixed" and "tracks_database" are recognised; any other type, including
                    // different letter case, is rejected.
                    default:
                        {
                            return null;
                        }
                }

                // Only dynamic_point children are candidates for the position marker; all other
                // children of the map are ignored here.
                XElement[] elements = map.Elements().Where(e => string.Equals(e.Name.LocalName, "dynamic_point")).ToArray();
                foreach (XElement element in elements)
                {
                    // Points whose name doesn't end in "_marker", or that have no name, are
                    // skipped without failing the load.
                    XAttribute name = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "name") && a.Value.EndsWith("_marker"));
                    if (name == null)
                    {
                        continue;
                    }

                    XAttribute image = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "image"));

                    // The first marker point decides the outcome: if it lacks an image, the whole
                    // map fails even if a later marker has one.
                    if (image == null)
                    {
                        return null;
                    }

                    // Track data is looked up on the map element, not on the marker point, so it
                    // is the same for every marker.
                    XElement trackData = map.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "_trackdata"));
                    if (trackMapType == TrackMapType.Fixed && trackData == null)
                    {
                        return null;
                    }

                    LoadTrackResult result = new LoadTrackResult
                    {
                        MapType = trackMapType,
                        PositionMarkerImageKey = image.Value
                    };

                    // Fixed maps read their full geometry and styling from the track data;
                    // database maps read only an optional position colour.
                    if (trackMapType == TrackMapType.Fixed)
                    {
                        ParseFixedTrackData(trackData, result);
                    }
                    else if (trackData != null)
                    {
                        // For a tracks-database map, positioncolour is the only track data
                        // attribute read; others are ignored.
                        foreach (XAttribute attribute in trackData.Attributes())
                        {
                            if (string.Equals(attribute.Name.LocalName, "positioncolour"))
                            {
                                result.PositionColour = Helper.LoadColour(attribute.Value, Colors.Red);
                            }
                        }
                    }

                    return result;
                }

                // Reached only when no dynamic_point has a name ending in "_marker".
                return null;
            }

            /// <summary>
            /// Copies the geometry and styling attributes of a fixed map's _trackdata element into
            /// the result; unknown attribute names are ignored.
            /// </summary>
            private static void ParseFixedTrackData(XElement trackData, LoadTrackResult result)
            {
                string[] values;
                foreach (XAttribute attribute in trackData.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "imagesize":
                            {
                                // The helper is asked for two values and returns null when it
                                // can't supply them; the size is set only when both parse as
                                // doubles.
                                values = Helper.GetValuesFromParenthesis(attribute.Value, 2);
                                if (values != null && double.TryParse(values[0], out double x) && double.TryParse(values[1], out double y))
                                {
                                    result.Size = new Size(x, y);
                                }
                                break;
                            }
                        case "trackcolour":
                            {
                                result.Colour = Helper.LoadColour(attribute.Value, Colors.Orange);
                                break;
                            }
                        case "isfilled":
                            {
                                // Unlike the earlier parsers, a value that doesn't parse here
                                // still writes false (or 0 for the width), which replaces the
                                // result's initial value.
                                bool.TryParse(attribute.Value, out bool isFilled);
                                result.IsFilled = isFilled;
                                break;
                            }
                        case "outlinecolor":
                            {
                                result.OutlineColour = Helper.LoadColour(attribute.Value, Colors.Orange);
                                break;
                            }
                        case "isoutlinevisible":
                            {
                                bool.TryParse(attribute.Value, out bool isOutlineVisible);
                                result.IsOutlineVisible = isOutlineVisible;
                                break;
                            }
                        case "outlinewidth":
                            {
                                int.TryParse(attribute.Value, out int width);
                                result.OutlineWidth = width;
                                break;
                            }
                        case "showsplits":
                            {
                                bool.TryParse(attribute.Value, out bool showSplits);
                                result.ShowSplits = showSplits;
                                break;
                            }
                        case "country":
                            {
                                result.CountryName = attribute.Value;
                                break;
                            }
                        case "circuit":
                            {
                                result.CircuitName = attribute.Value;
                                break;
                            }
                        case "positioncolour":
                            {
                                result.PositionColour = Helper.LoadColour(attribute.Value, Colors.Red);
                                break;
                            }
                        case "basepoint":
                            {
                                values = Helper.GetValuesFromParenthesis(attribute.Value, 3);
                                // Three values must be present and parse, but only the first two
                                // are kept; the third is checked and then discarded.
                                if (values != null && double.TryParse(values[0], out double x) && double.TryParse(values[1], out double y) && double.TryParse(values[2], out double z))
                                {
                                    result.BasePoint = new Tuple<double, double>(x, y);
                                }
                                break;
                            }
                        case "tracksizemetres":
                            {
                                values = Helper.GetValuesFromParenthesis(attribute.Value, 2);
                                if (values != null && double.TryParse(values[0], out double x) && double.TryParse(values[1], out double y))
                                {
                                    result.TrackSizeMetres = new Size(x, y);
                                }
                                break;
                            }
                        case "points":
                            {
                                // Drops the outer brackets and splits on "),(": "(1,2),(3,4)"
                                // becomes "1,2" and "3,4", which give the points (1,2) and (3,4).
                                values = attribute.Value.Remove(attribute.Value.Length - 1).Remove(0, 1).Split(new[] { "),(" }, StringSplitOptions.RemoveEmptyEntries);
                                if (values.Length == 0)
                                {
                                    continue;
                                }

                                result.Points = new Point[values.Length];
                                for (int pointIndex = 0; pointIndex < result.Points.Length; pointIndex++)
                                {
                                    string[] segments = values[pointIndex].Split(new[] { ',' });
                                    if (segments.Length == 2 && double.TryParse(segments[0], out double x) && double.TryParse(segments[1], out double y))
                                    {
                                        result.Points[pointIndex] = new Point(x, y);
                                    }
                                    else
                                    {
                                        // An entry that doesn't have exactly two numbers becomes
                                        // (0,0) instead of being dropped, so the array keeps one
                                        // slot per entry in the attribute.
                                        result.Points[pointIndex] = new Point(0, 0);
                                    }
                                }

                                break;
                            }
                    }
                }
            }
        }
    }
}
