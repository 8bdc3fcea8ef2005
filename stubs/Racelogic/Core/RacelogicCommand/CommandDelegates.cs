// Stand-in for the outside library's Racelogic.Core.RacelogicCommand.ICommandOnExecute and
// ICommandOnCanExecute (not served by any registry): the two handlers a RacelogicCommand is built from.
namespace Racelogic.Core.RacelogicCommand
{
    /// <summary>Runs the command with its parameter.</summary>
    public delegate void ICommandOnExecute(object parameter);

    /// <summary>Tells whether the command can run with its parameter.</summary>
    public delegate bool ICommandOnCanExecute(object parameter);
}
