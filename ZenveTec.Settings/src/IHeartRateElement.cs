namespace ZenveTec.Settings
{
    /// <summary>
    /// Data relating to the heart rate element
    /// </summary>
    public interface IHeartRateElement : ISceneElement
    {
        /// <summary>
        /// Gets the element parameter
        /// </summary>
        IParameterProperties Parameter { get; }
    }
}
