namespace ZenveTec.Settings
{
    using System.Windows;

    /// <summary>
    /// Interface for Scene Elements
    /// </summary>
    public interface ISceneElement
    {
        /// <summary>
        /// Gets or sets the save name.
        /// </summary>
        /// <value>
        /// The name used when saving.
        /// </value>
        string SaveName { get; set; }

        /// <summary>
        /// Gets the type of this element
        /// </summary>
        ElementType ElementType { get; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        Point Location { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        Size Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the original image 
        /// </summary>
        /// <remarks>
        /// if this is null then the original image size is not different to the
        /// element size
        /// </remarks>
        Size? OriginalSize { get; set; }

        /// <summary>
        /// Gets or sets the name of the background image.
        /// </summary>
        /// <value>
        /// The name of the background image.
        /// </value>
        string BackgroundImage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the background should be transparent
        /// </summary>
        bool IsBackgroundTransparent { get; set; }
        
        /// <summary>
        /// Gets or sets the group index.
        /// </summary>
        /// <value>
        /// The group index. Can be null if the element is not part of a group.
        /// </value>
        int? GroupIndex { get; set; }

        /// <summary>Gets or sets a value indicating whether [maintain aspect ratio].</summary>
        bool MaintainAspectRatio { get; set; }
    }
}
