using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Racelogic.DataSource;
using PixelFormat = System.Windows.Media.PixelFormat;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Interface through which the shared VideoVbxHD save routines call out to platform-specific code that is not yet available in
    /// VideoVBox.Shared. The WPF app currently supplies a complete WPF-based implementation (<see cref="VBoxActions.WpfSaveCallbacks"/>); a desktop GUI
    /// will later supply one too
    /// </summary>
    public interface ISaveCallbacks
    {
        /// <summary>
        /// Writes the data-source portion of an element (DataSource / Value / CanValue / ObdValue / ChannelFile child elements) onto
        /// the current element. <paramref name="extraParam"/> carries the additional element-specific values the callee needs -
        /// selected item / original height for text and value elements, the range type for range elements
        /// </summary>
        void WriteDataSource(XmlWriter writer, IParameterProperties parameter, List<VciBin> vciBins, bool isSnapshot, string attributeName = "datasource",
            params object[] extraParam);

        /// <summary>
        /// Writes an element's group attribute ("_group")
        /// </summary>
        void WriteGroupAttribute(XmlWriter writer, ISceneElement element);

        /// <summary>
        /// Writes an element's alternate-display ("AM_") entries
        /// </summary>
        void WriteNormalAlternateDisplay(XmlWriter writer, ITextElement text, List<VciBin> vciBins, bool isSnapshot);

        /// <summary>
        /// Renders the element's current visuals to an image file; a non-null <paramref name="size"/> writes a thumbnail scaled to that size (<paramref name="isThumbnail"/>
        /// selects the square-pixel thumbnail format, otherwise the full-size format)
        /// </summary>
        void RenderElementImage(ISceneElement element, string fileName, Size? size = null, bool isThumbnail = false);

        /// <summary>
        /// Renders a shape's visuals to an image file
        /// </summary>
        void RenderShapeImage(IShapeElement shape, string fileName);

        /// <summary>
        /// Renders a graph's visuals to an image file
        /// </summary>
        void RenderGraphImage(ISceneElement graph, string fileName);

        /// <summary>
        /// Renders a text element's current content (including any text templates) to an image file. Used when a text element can't be stored
        /// as a tokenised datasource (alternate display text, or its template has no value to bind), so it's stored as an image instead
        /// </summary>
        void RenderTextAsImage(ITextElement text, string fileName);

        /// <summary>
        /// Dispatches the action on the UI thread (a no-op in non-UI contexts)
        /// </summary>
        void DispatchToUiThread(Action action);

        /// <summary>
        /// Creates the track marker element for a track element (null when tracks aren't supported in the current context)
        /// </summary>
        ISceneElement CreateTrackMarker(ITrackElement track);

        /// <summary>
        /// Saves the child images of a range element (cached tick marks and tick text). Only the WPF app produces these images; the shared saver
        /// has nothing to add in a non-UI context
        /// </summary>
        void SaveRangeChildImages(XmlWriter writer, IRangeElement range, string imageFolder, Dictionary<string, ImageLink> images);

        /// <summary>
        /// Renders a needle element's rotated frames and returns the cached angle numbers/indices (null when the element has no or fewer than
        /// two frames). Image files are written only when the target's needle images aren't already cached/generating/known - this allows identical needle elements of the saved scene to reference one shared copy
        /// rather than each writing its own files
        /// </summary>
        NeedleRenderInfo RenderRotatedNeedles(INeedleElement needle, string needleFolder, IReadOnlyList<int> requiredAngles, int width, int height,
            System.Windows.Point rotationPoint, string needleKey, int totalAngleCount);
    }
}
