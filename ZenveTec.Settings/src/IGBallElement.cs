namespace ZenveTec.Settings
{
    /// <summary>
    /// Data relating to the G-Ball element
    /// </summary>
    public interface IGBallElement : ISceneElement
    {
        /// <summary>
        /// Gets the X-axis data
        /// </summary>
        IGBallAxis XAxis { get; }

        /// <summary>
        /// Gets the Y-axis data
        /// </summary>
        IGBallAxis YAxis { get; }

        /// <summary>
        /// Gets the position indicator data
        /// </summary>
        IGBallMarker PositionIndicator { get; }
    }
}
