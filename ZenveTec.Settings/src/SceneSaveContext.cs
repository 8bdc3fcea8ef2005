namespace ZenveTec.Settings
{
    /// <summary>
    /// Provides a container for the counts of graphic elements and allows modification to enable multiple copies of the same
    /// graphic element to maintain unique referenceable names.
    /// </summary>
    public class SceneSaveContext
    {
        #region Properties
        /// <summary>
        /// Gets or sets the number of bars.
        /// </summary>
        public int BarCount { get; set; }

        /// <summary>
        /// Gets or sets the number of carousels.
        /// </summary>
        public int CarouselCount { get; set; }

        /// <summary>
        /// Gets or sets the number of colour blocks.
        /// </summary>
        public int ColourBlockCount { get; set; }

        /// <summary>
        /// Gets or sets the number of gauges.
        /// </summary>
        public int GaugeCount { get; set; }

        /// <summary>
        /// Gets or sets the number of g balls.
        /// </summary>
        public int GBallCount { get; set; }

        /// <summary>
        /// Gets or sets the number of graphs.
        /// </summary>
        public int GraphCount { get; set; }

        /// <summary>
        /// Gets or sets the number of heart rates.
        /// </summary>
        public int HeartRateCount { get; set; }

        /// <summary>
        /// Gets or sets the number of images.
        /// </summary>
        public int ImageCount { get; set; }

        /// <summary>
        /// Gets or sets the number of ranges.
        /// </summary>
        public int RangeCount { get; set; }

        /// <summary>
        /// Gets or sets the number of shapes.
        /// </summary>
        public int ShapeCount { get; set; }

        /// <summary>
        /// Gets or sets the number of text boxes.
        /// </summary>
        public int TextCount { get; set; }

        /// <summary>
        /// Gets or sets the number of track elements.
        /// </summary>
        public int TrackCount { get; set; }
        #endregion
    }
}
