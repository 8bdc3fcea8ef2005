namespace ZenveTec.Settings
{
    /// <summary>
    /// Interface for getting undo functionality
    /// </summary>
    public interface IUndo
    {
        /// <summary>
        /// Gets or sets a value indicating whether [supress i has changed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supress i has changed]; otherwise, <c>false</c>.
        /// </value>
        bool SupressIHasChanged { get; set; }

        /// <summary>
        /// Saves changes for undo.
        /// </summary>
        void SaveChangesForUndo();
    }
}
