// Stand-in for the outside library's Racelogic.Core.Win.RacelogicCommand (not served by any registry).
// An ICommand made of an execute handler and a can-execute handler.
using System;
using System.Reflection;
using System.Windows.Input;
using Racelogic.Core.RacelogicCommand;

namespace Racelogic.Core.Win
{
    public class RacelogicCommand : ICommand
    {
        // The WPF command manager's RequerySuggested event, found at run time so that this library needs no
        // WPF reference: bound controls then re-ask CanExecute whenever WPF (or the code, through
        // CommandManager.InvalidateRequerySuggested) suggests it. Null where WPF is not loaded.
        private static readonly EventInfo RequerySuggested =
            Type.GetType("System.Windows.Input.CommandManager, PresentationCore", false)?.GetEvent("RequerySuggested");

        private readonly ICommandOnExecute execute;
        private readonly ICommandOnCanExecute canExecute;

        /// <summary>A command that runs <paramref name="execute"/> (nothing when null), allowed when
        /// <paramref name="canExecute"/> says so (always when null).</summary>
        public RacelogicCommand(ICommandOnExecute execute, ICommandOnCanExecute canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => RequerySuggested?.AddEventHandler(null, value);
            remove => RequerySuggested?.RemoveEventHandler(null, value);
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute?.Invoke(parameter);
        }
    }
}
