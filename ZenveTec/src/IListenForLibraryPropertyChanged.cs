namespace ZenveTec
{
    /// <summary>
    /// Provides a method to remove event handlers
    /// </summary>
    public interface IListenForLibraryPropertyChanged
    {
        /// <summary>
        /// Removes event handlers.
        /// </summary>
        void StopListeningForLibraryPropertyChanged();
    }
}
