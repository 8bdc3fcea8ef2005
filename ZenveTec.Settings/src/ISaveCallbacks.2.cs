namespace ZenveTec.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Xml;

    /// <summary>
    /// Callbacks passed to the VideoVBoxSettings save to save information
    /// </summary>
    public interface ISaveCallbacks
    {
        /// <summary>
        /// Writes the data source to the xml writer
        /// </summary>
        /// <param name="writer">The xml writer</param>
        /// <param name="parameter">The parameter</param>
        /// <param name="vciBins">The list of VCI bins</param>
        /// <param name="isSnapshot">A value indicating whether this is for a snapshot</param>
        /// <param name="attributeName">The attribute name for the data source</param>
        /// <param name="extraParam">The extra parameter.</param>
        void WriteDataSource(XmlWriter writer, IParameterProperties parameter, List<VciBin> vciBins, bool isSnapshot, string attributeName = "datasource", params object[] extraParam);

        /// <summary>
        /// Writes a group, if the element is in one, to the xml writer
        /// </summary>
        /// <param name="writer">The xml writer</param>
        /// <param name="element">The element.</param>
        void WriteGroupAttribute(XmlWriter writer, ISceneElement element);

        /// <summary>
        /// Writes the normal alternate display (if required) to the xml writer
        /// </summary>
        /// <param name="writer">The xml writer</param>
        /// <param name="text">The text.</param>
        /// <param name="vciBins">The list of VCI bins</param>
        /// <param name="isSnapshot">A value indicating whether this is for a snapshot</param>
        void WriteNormalAlternateDisplay(XmlWriter writer, ITextElement text, List<VciBin> vciBins, bool isSnapshot);

        /// <summary>
        /// Renders the element as an image and saves to the given filename
        /// </summary>
        /// <param name="element">The element to render</param>
        /// <param name="fileName">The filename to save to.</param>
        /// <param name="size">The size of the image</param>
        /// <param name="isThumbnail">a value whether this is a thumbnail</param>
        void RenderElementImage(ISceneElement element, string fileName, Size? size, bool isThumbnail);

        /// <summary>
        /// Renders the shape as an image and saves to the given filename
        /// </summary>
        /// <param name="shape">the shape to be rendered</param>
        /// <param name="fileName">The filename to save to</param>
        void RenderShapeImage(IShapeElement shape, string fileName);

        /// <summary>
        /// Renders the graph as an image and saves to the given filename
        /// </summary>
        /// <param name="graph">the graph to be rendered</param>
        /// <param name="fileName">The filename to save to</param>
        void RenderGraphImage(ISceneElement graph, string fileName);

        /// <summary>
        /// Renders the text as an image and saves to the given filename
        /// </summary>
        /// <param name="text">the text to be rendered</param>
        /// <param name="fileName">The filename to save to</param>
        void RenderTextAsImage(ITextElement text, string fileName);

        /// <summary>
        /// Executes the given Action on the UI Thread
        /// </summary>
        /// <param name="action">The action to execute</param>
        void DispatchToUiThread(Action action);

        /// <summary>
        /// Creates a track producer for track elements in this scene
        /// </summary>
        /// <param name="track">The track element to make a producer for</param>
        /// <returns>The track position producer</returns>
        ISceneElement CreateTrackMarker(ITrackElement track);

        /// <summary>Saves the range child images.</summary>
        /// <param name="writer">The writer.</param>
        /// <param name="range">The range to use.</param>
        /// <param name="imageFolder">The image folder.</param>
        /// <param name="images">The images in context.</param>
        void SaveRangeChildImages(XmlWriter writer, IRangeElement range, string imageFolder, Dictionary<string, ImageLink> images);

        /// <summary>
        /// Renders all relevant angles of the needle
        /// </summary>
        /// <param name="needle">The needle element</param>
        /// <param name="needleFolder">folder in which the needle images are to be rendered</param>
        /// <param name="requiredAngles">the angles required</param>
        /// <param name="width">the width of the image</param>
        /// <param name="height">the height of the image</param>
        /// <param name="rotationPoint">the rotation point of the needle</param>
        /// <param name="needleKey">the needlekey</param>
        /// <param name="totalAngleCount">the total angle count</param>
        /// <returns>the rendering info</returns>
        NeedleRenderInfo RenderRotatedNeedles(INeedleElement needle, string needleFolder, IReadOnlyList<int> requiredAngles, int width, int height, Point rotationPoint, string needleKey, int totalAngleCount);
    }
}
