using System;
using System.Xml;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static partial class Save
        {
            /// <summary>
            /// Save the Video Mappings part of the XML settings structure to the given writer
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="sceneSettings">Scene contril</param>
            public static void VideoMappings(XmlWriter writer, ISceneSettings sceneSettings)
            {
                writer.WriteStartElement("video_mappings");
                writer.WriteAttributeString("_mode", sceneSettings.PictureInPictureSettings.CameraMode.ToString());
                writer.WriteAttributeString("_cam1", sceneSettings.PictureInPictureSettings.Camera1Location.ToString());
                writer.WriteAttributeString("_cam2", sceneSettings.PictureInPictureSettings.Camera2Location.ToString());
                writer.WriteAttributeString("_bordercolour", Colour(sceneSettings.PictureInPictureSettings.BorderColour));
                writer.WriteAttributeString("_borderthickness", sceneSettings.PictureInPictureSettings.BorderThickness.ToString());
                foreach (var pip in sceneSettings.PictureInPictureSettings.PictureInPictureElements)
                {
                    SaveVideoMappings(writer, sceneSettings, pip);
                }
                writer.WriteEndElement();
            }

            /// <summary>
            /// Save a default layout to the given writer
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="sceneSettings">Scene control</param>
            public static void DefaultLayout(XmlWriter writer, ISceneSettings sceneSettings)
            {
                writer.WriteStartElement("layouts");
                writer.WriteStartElement("layout");
                writer.WriteAttributeString("name", "Layout_1");
                writer.WriteAttributeString("format", $"({sceneSettings.CanvasSize.Width}, {sceneSettings.CanvasSize.Height})");
                foreach (var pip in sceneSettings.PictureInPictureSettings.PictureInPictureElements)
                {
                    // This visibility test must stay the same as the one in SaveVideoMappings so
                    // that each video_map name matches a written video_mapping.
                    if (sceneSettings.PictureInPictureSettings.IsCameraVisible(pip.Index) ||
                        ((pip.Index == 1) && (sceneSettings.PictureInPictureSettings.CameraMode == CameraModeType.PictureInPicture)))
                    {
                        writer.WriteStartElement("video_map");
                        writer.WriteAttributeString("name", $"Cam{pip.Index}");
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            /// <summary>
            /// Save video mappings to the given writer
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="sceneSettings">Scene control</param>
            /// <param name="pip">Picture in Picture element to save</param>
            private static void SaveVideoMappings(XmlWriter writer, ISceneSettings sceneSettings, IPictureInPicture pip)
            {
                if (sceneSettings.PictureInPictureSettings.IsCameraVisible(pip.Index) ||
                    ((pip.Index == 1) && (sceneSettings.PictureInPictureSettings.CameraMode == CameraModeType.PictureInPicture)))
                {
                    writer.WriteStartElement("video_mapping");
                    writer.WriteAttributeString("name", $"Cam{pip.Index}");
                    writer.WriteAttributeString("camera", pip.Index.ToString());

                    if (!String.IsNullOrEmpty(pip.PiPBackgroundImage))
                    {
                        writer.WriteAttributeString("_backgroundImage", pip.PiPBackgroundImage);
                    }

                    int flags = 0;
                    writer.WriteAttributeString("flags", "0x" + flags.ToString("X2"));
                    // Z-order follows the camera index, so camera 1 is at the bottom with 0.
                    writer.WriteAttributeString("z_order", (pip.Index - 1).ToString());

                    // Negative or zero sizes are clamped to 0, giving an empty output region.
                    double width = pip.CameraWidth > 0 ? pip.CameraWidth : 0;
                    double height = pip.CameraHeight > 0 ? pip.CameraHeight : 0;

                    //Single camera - no PiP - so pip rectangle and control width are the same
                    if ((pip.Index == 1) && (sceneSettings.PictureInPictureSettings.CameraMode == CameraModeType.PictureInPicture))
                    {
                        width = sceneSettings.CanvasSize.Width;
                        height = sceneSettings.CanvasSize.Height;
                    }

                    // Width is rounded down to a multiple of 16 and height to an even number, so
                    // 1921x1081 becomes 1920x1080.
                    width -= width % 16;
                    height -= height % 2;

                    // The input region's Size holds its right and bottom edges, so 1 is subtracted to
                    // write the inclusive corner, as in output_region.
                    writer.WriteAttributeString("input_region", $"({pip.InputRegion.Left},{pip.InputRegion.Top},{Convert.ToInt32(pip.InputRegion.Width - 1)},{Convert.ToInt32(pip.InputRegion.Height - 1)})");
                    // The corners are inclusive: at (0,0), a 1920x1080 region ends at (1919,1079).
                    writer.WriteAttributeString("output_region", $"({pip.Location.X},{pip.Location.Y},{(pip.Location.X + width) - 1},{(pip.Location.Y + height) - 1})");

                    writer.WriteEndElement();
                }
            }

            /// <summary>
            /// Convert an image flip setting to its XML text
            /// </summary>
            /// <param name="flip">Image flip setting</param>
            /// <returns>"OFF", "ON" or "AUTO"</returns>
            internal static string ImageFlipToString(VideoImageFlip flip)
            {
                switch (flip)
                {
                    case VideoImageFlip.ZeroDegrees:
                        return "OFF";
                    case VideoImageFlip.OneHundredAndEightyDegrees:
                        return "ON";
                    default:
                        return "AUTO";
                }
            }
        }
    }
}
