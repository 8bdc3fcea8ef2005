namespace ZenveTec.Settings
{
    /// <summary>
    /// Holds formatting options for a text element
    /// </summary>
    public interface ITextFormatOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether [always signed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [always signed]; otherwise, <c>false</c>.
        /// </value>
        bool AlwaysSigned { get; set; }

        /// <summary>
        /// Gets or sets the integer places.
        /// </summary>
        /// <value>The integer places.</value>
        int IntegerPlaces { get; set; }

        /// <summary>
        /// Gets or sets the decimal places.
        /// </summary>
        /// <value>The decimal places.</value>
        int DecimalPlaces { get; set; }

        /// <summary>
        /// Gets or sets the text alignment.
        /// </summary>
        /// <value>The text alignment.</value>
        TextAlignmentType TextAlignment { get; set; }

        /// <summary>
        /// Gets or sets the date format.
        /// </summary>
        /// <value>
        /// The date format.
        /// </value>
        DateFormatType DateFormat { get; set; }

        /// <summary>
        /// Gets or sets the lat long format.
        /// </summary>
        /// <value>
        /// The lat long format.
        /// </value>
        LatLongFormatType LatLongFormat { get; set; }

        /// <summary>
        /// Gets or sets the pad character.
        /// </summary>
        /// <value>The pad character.</value>
        PadCharacterType PadCharacter { get; set; }

        /// <summary>
        /// Gets or sets the time format.
        /// </summary>
        /// <value>The time format.</value>
        TimeFormatType TimeFormat { get; set; }

        /// <summary>Gets or sets a value indicating whether [display invalid data as zero].</summary>
        bool DisplayInvalidDataAsZero { get; set; }
    }
}
