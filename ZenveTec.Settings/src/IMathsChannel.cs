namespace ZenveTec.Settings
{
    using System.Collections.ObjectModel;
    using Racelogic.DataSource;
    using Racelogic.WPF.Controls;

    /// <summary>
    /// Holds the details of a math channel
    /// </summary>
    public interface IMathsChannel
    {
        /// <summary>
        /// Gets or sets the acceleration units
        /// </summary>
        AccelerationUnit AccelerationUnits { get; set; }

        /// <summary>
        /// Gets or sets the distance units
        /// </summary>
        DistanceUnit DistanceUnits { get; set; }

        /// <summary>
        /// Gets or sets the speed units
        /// </summary>
        SpeedUnit SpeedUnits { get; set; }

        /// <summary>
        /// Gets or sets the expression
        /// </summary>
        string Expression { get; set; }

        /// <summary>
        /// Gets the expression formatted using English language variable names
        /// </summary>
        string EnglishFormattedExpression { get; }

        /// <summary>
        /// Gets or sets the list of elements used in the channel
        /// </summary>
        ReadOnlyCollection<ExpressionElement> ElementsUsed { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the units
        /// </summary>
        string Units { get; set; }
    }
}
