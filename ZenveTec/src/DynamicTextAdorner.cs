using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Draws visual elements to the adorned element. 
    /// </summary>
    internal class DynamicTextAdorner : Adorner
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="DynamicTextAdorner"/> class
        /// </summary>
        /// <param name="element">The text element that the adorner is rendering</param> 
        internal DynamicTextAdorner(TextElement element)
            : base(element)
        {
            // The adorner only draws, so mouse input goes through to the element beneath it.
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Renders the text to the drawing context
        /// </summary>
        /// <param name="drawingContext">The drawing context for the render operation</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            TextElement element = (TextElement)AdornedElement;
            // Nothing is drawn while the element is being edited, and Width and Height keep their
            // last values.
            if (!element.IsEditable)
            {
                double width, height;

                // When a parameter source is set, live data text is drawn; otherwise the fixed
                // label is drawn.
                if (element.Parameter.ParameterSource != ParameterSourceType.None)
                {
                    TextElement.RenderDynamicText(drawingContext, element, out width, out height);
                }
                else
                {
                    TextElement.RenderStaticLabel(drawingContext, element, out width, out height);
                }

                // The size comes from the text just drawn, so the adorner's bounds follow the text
                // length.
                Width = width;
                Height = height;
            }
        }
    }
}
