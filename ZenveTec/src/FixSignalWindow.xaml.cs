using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.DataSource;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Themes;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for FixSignalWindow.xaml
    /// </summary>
    public partial class FixSignalWindow : Window, INotifyPropertyChanged
    {
        #region Variables
        /// <summary>
        /// _signal to fix.
        /// </summary>
        private CanDataBaseSignal signalToFix;
        #endregion

        #region Constructors
        /// <summary>
        /// Initialises a new instance of the FixSignalWindow class.
        /// </summary>
        /// <param name="signalToFix">The signal to fix.</param>
        public FixSignalWindow(CanDataBaseSignal signalToFix)
        {
            // The dialog edits a clone, so Cancel leaves the caller's signal untouched.
            OriginalSignal = signalToFix;
            SignalToFix = signalToFix.Clone();
            Ok = new Racelogic.Core.Win.RacelogicCommand(ExecuteOk, CanExecuteOk);
            Cancel = new Racelogic.Core.Win.RacelogicCommand(ExecuteCancel, CanExecuteCancel);

            InitializeComponent();

            // The Actipro chrome is applied after InitializeComponent so it themes the window that
            // was built.
            ActiproSoftware.Windows.Themes.WindowChrome.SetChrome(this, new ActiproSoftware.Windows.Themes.WindowChrome());

            // The title comes from the original signal, so edits made to the name in the dialog do
            // not change the title.
            this.Title = this.OriginalSignal.Signal.Name;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Event handler for notify property changed events.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion Event Handlers

        #region Properties
        /// <summary>
        /// Gets the original signal to fix.
        /// </summary>
        public CanDataBaseSignal OriginalSignal { get; private set; }

        /// <summary>
        /// Gets the value of the ok command.
        /// </summary>
        public ICommand Ok { get; private set; }

        /// <summary>
        /// Gets the value of the cancel command.
        /// </summary>
        public ICommand Cancel { get; private set; }

        /// <summary>
        /// Gets or sets the value of the signal to fix.
        /// </summary>
        public CanDataBaseSignal SignalToFix
        {
            get => this.signalToFix;

            set 
            { 
                this.signalToFix = value; 
                this.OnNotify("SignalToFix");
            }
        }

        /// <summary>
        /// Gets  the value of the fixed signal.
        /// </summary>
        public CanDataBaseSignal FixedSignal { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true if it is valid to execute the cmoamnd.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns>True if the command can be executed.</returns>
        private bool CanExecuteCancel(object param)
        {
            return true;
        }

        /// <summary>
        /// Returns true if it is valid to execute the cmoamnd.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns>True if the command can be executed.</returns>
        private bool CanExecuteOk(object param)
        {
            // OK is always enabled; validation happens in ExecuteOk, so the user sees why a signal
            // is rejected.
            return true;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void ExecuteCancel(object param)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void ExecuteOk(object param)
        {
            // The edited signal is cloned again, so later edits to SignalToFix do not change the
            // returned result.
            if (this.SignalToFix.IsSignalValid)
            {
                this.FixedSignal = this.SignalToFix.Clone();
                this.DialogResult = true;
            }
            else
            {
                // The error is shown over the main window on its dispatcher, and the dialog stays
                // open so the user can correct the signal.
                Application.Current.MainWindow.Dispatcher.Invoke(() => ThemedMessageBox.Show(Application.Current.MainWindow, this.SignalToFix.NotValidError));
            }
        }

        /// <summary>
        /// Raises the propertychanged event.
        /// </summary>
        /// <param name="propertyName">The propertyname. Pass null to for all proeprties in the class to be updated.</param>
        private void OnNotify(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
