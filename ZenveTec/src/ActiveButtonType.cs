namespace ZenveTec
{
    /// <summary>
    /// Indicates which column of the action bar is currently selected.
    /// </summary>
    public enum ActiveButtonType
    {
        /// <summary>
        /// None means no action bar column is selected; it is the default value of the enum.
        /// </summary>
        None,
        Settings,
        Gauge,
        Bar,
        ColourBlock,
        GBall,
        LapTiming,
        Help,
        Image,
        File,
        Shape,
        Range,
        Group,
        SoftwareOptions,
        Preview,
        Carousel,
        Graph
    }
}
