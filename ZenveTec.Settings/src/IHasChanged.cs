namespace ZenveTec.Settings
{
    using System;
    using System.Xml;

    /// <summary>IHasChanged defines the interface for updating, saving and reloading settings</summary>
    public interface IHasChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether [suppress i has changed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [suppress i has changed]; otherwise, <c>false</c>.
        /// </value>
        bool SupressIHasChanged { get; set; }

        /// <summary>
        /// Gets the has changed identifier.
        /// </summary>
        /// <value>
        /// The has changed identifier.
        /// </value>
        Guid HasChangedIdentifier { get; }

        /// <summary>
        /// Undoes the changes.
        /// </summary>
        /// <param name="reader">The reader.</param>
        void UndoChanges(XmlReader reader);

        /// <summary>
        /// Saves the changes.
        /// </summary>
        /// <param name="writer">The writer.</param>
        void SaveChanges(XmlWriter writer);

        /// <summary>
        /// Occurs when [on has changed].
        /// </summary>
        event EventHandler<HasChangedEventArgs> OnHasChanged;
    }
}
