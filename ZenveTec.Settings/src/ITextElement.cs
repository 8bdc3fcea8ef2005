namespace ZenveTec.Settings
{
    /// <summary>
    /// Holds details for a text box element
    /// </summary>
    public interface ITextElement : ISceneElement
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        string Text { get; set; }

        /// <summary>
        /// Gets the typeface options.
        /// </summary>
        /// <value>
        /// The typeface options.
        /// </value>
        TypeFaceOptions TypeFaceOptions { get; }

        /// <summary>
        /// Gets the formatting options
        /// </summary>
        ITextFormatOptions FormatOptions { get; }

        /// <summary>
        /// Gets the parameter details
        /// </summary>
        IParameterProperties Parameter { get; }

        /// <summary>
        /// Gets the alternate display details
        /// </summary>
        IAlternateDisplay AlternateDisplay { get; }
    }
}
