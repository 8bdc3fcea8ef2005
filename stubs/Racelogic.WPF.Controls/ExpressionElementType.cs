// Stand-in for the outside library's Racelogic.WPF.Controls.ExpressionElementType (not served by any registry).
// What kind of data source an expression element stands for.
namespace Racelogic.WPF.Controls
{
    public enum ExpressionElementType
    {
        /// <summary>A standard (GNSS) channel; its expression text starts "std_".</summary>
        CanSignalStandard,

        /// <summary>An additional channel (a CAN signal or another maths channel); its expression text starts "add_".</summary>
        CanSignalAdditional,

        /// <summary>A channel addressed by column; its expression text starts "col_".</summary>
        CanSignalColumn,
    }
}
