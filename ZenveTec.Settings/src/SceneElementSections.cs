using System.Collections.Generic;
using System.Xml.Linq;

namespace ZenveTec.Settings
{
    /// <summary>
    /// A helper class that contain sections of a scenes XML in which we need to look in to find scene elements!
    /// </summary>
    public class SceneElementSections
    {
        #region Properties
        /// <summary>
        /// Gets or sets the sub element containing images.
        /// </summary>
        public XElement Images { get; set; }
        
        /// <summary>
        /// Gets or sets the sub element containing needle. 
        /// </summary>
        public XElement Needles { get; set; }
        
        /// <summary>
        /// Gets or sets the sub element contain fonts.
        /// </summary>
        public XElement Fonts { get; set; }

        /// <summary>
        /// Gets or sets the sub elements containing graphics elements.
        /// </summary>
        public List<XElement> GraphicsElements { get; set; } = new List<XElement>();

        /// <summary>
        /// Gets or sets the sub element containing channel layouts.
        /// </summary>
        public XElement Layouts { get; set; }

        /// <summary>
        /// Gets a value that indicates whether the scene element sections include scene elements.
        /// </summary>
        public bool HasElements =>
            this.Images != null ||
            this.Needles != null ||
            this.Fonts != null ||
            this.GraphicsElements.Count > 0 ||
            this.Layouts != null;
        #endregion
    }
}
