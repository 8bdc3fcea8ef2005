/*
 * Provides the base save hooks that the shared scene saver calls while writing XML. The rendering
 * and child-image hooks do nothing and return empty or null results. The data-source and
 * alternate-display writers throw NotSupportedException, so any save that reaches them fails
 * unless a subclass overrides them. The group attribute writer is the only hook here that writes
 * XML.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using Racelogic.DataSource;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Base save-callback implementation - default no-op behaviour used on Android. The WPF app's WpfSaveCallbacks subclasses it
    /// and supplies the WPF-based rendering, datasource writing and alternate-display implementations.
    ///
    /// Android - This is the slimmed DefaultSaveCallbacks
    /// </summary>
    public class DefaultSaveCallbacks : ISaveCallbacks
    {
        public virtual void WriteDataSource(XmlWriter writer,
            IParameterProperties parameter,
            List<VciBin> vciBins,
            bool isSnapshot,
            string attributeName = "datasource", params object[] extraParam)
        {
            throw new NotSupportedException(
                "DefaultSaveCallbacks.WriteDataSource: the shared library does not yet contain SaveDataSource. Dynamic text element save is only supported from the WPF app until SaveDataSource moves to shared.");
        }

        public virtual void WriteGroupAttribute(XmlWriter writer, ISceneElement element)
        {
            // The attribute is omitted when there is no group index; a group index of 3 writes
            // _group="3".
            if (element.GroupIndex.HasValue)
            {
                writer.WriteAttributeString("_group", element.GroupIndex.Value.ToString());
            }
        }

        public virtual void WriteNormalAlternateDisplay(XmlWriter writer, ITextElement text,
            List<VciBin> vciBins,
            bool isSnapshot)
        {
            throw new NotSupportedException(
                "DefaultSaveCallbacks.WriteNormalAlternateDisplay: the shared library does not yet contain the alternate-display save logic. Alternate display save is only supported from the WPF app.");
        }

        public virtual void RenderElementImage(ISceneElement element, string fileName, Size? size, bool isThumbnail)
        {
        }

        public virtual void RenderShapeImage(IShapeElement shape, string fileName)
        {
        }

        public virtual void RenderGraphImage(ISceneElement graph, string fileName)
        {
        }

        public virtual void RenderTextAsImage(ITextElement text, string fileName)
        {
        }

        public virtual void DispatchToUiThread(Action action)
        {
            // Runs the action synchronously on the calling thread, with no thread switch.
            action();
        }

        public virtual ISceneElement CreateTrackMarker(ITrackElement track)
        {
            // Null tells the caller that no marker element was created.
            return null;
        }

        public virtual void SaveRangeChildImages(XmlWriter writer, IRangeElement range,
            string imageFolder, Dictionary<string, ImageLink> images)
        {
        }

        public virtual NeedleRenderInfo RenderRotatedNeedles(INeedleElement needle,
            string needleFolder,
            IReadOnlyList<int> requiredAngles, int width, int height,
            Point rotationPoint, string needleKey,
            int totalAngleCount)
        {
            // Returns a default-constructed info object rather than null, and writes no image
            // files.
            return new NeedleRenderInfo();
        }
    }
}
