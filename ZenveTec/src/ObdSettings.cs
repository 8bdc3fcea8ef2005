namespace ZenveTec
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Racelogic.Core.Win;
    using Racelogic.DataSource;
    using Racelogic.Utilities;
    using Racelogic.Utilities.Win;
    using ZenveTec.Properties;
    using ZenveTec.Settings;

    /// <summary>
    /// Class ObdSettings.
    /// Implements the <see cref="ZenveTec.Settings.ObdSettings" /> class.
    /// </summary>
    /// <seealso cref="ZenveTec.Settings.ObdSettings" />
    public class ObdSettings : ZenveTec.Settings.ObdSettings
    {
        /// <summary>
        /// Backing field for <see cref="HasChanged"/>.
        /// </summary>
        private bool hasChanged;

        /// <summary>
        /// Backing field for <see cref="SelectedSignal"/>.
        /// </summary>
        private ObdSignal selectedSignal;

        /// <summary>
        /// Backing field for <see cref="SignalToEdit"/>.
        /// </summary>
        private ObdSignal signalToEdit;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObdSettings"/> class.
        /// </summary>
        public ObdSettings()
        {
            // Any add, remove or clear on the logged list refreshes the derived flags and raises
            // the change event, until Reset detaches this handler.
            this.Signals.CollectionChanged += this.SignalsCollectionChanged;
            // Each command pairs an action with a predicate that the UI queries to enable or
            // disable the matching control.
            this.Cancel = new RacelogicCommand(this.ExecuteCancel, this.CanCancel);
            this.ClearAll = new RacelogicCommand(this.ExecuteClearAll, this.CanClearAll);
            this.DeleteChannel = new RacelogicCommand(this.ExecuteDeleteChannel, this.CanDeleteChannel);
            this.LogAllSignals = new RacelogicCommand(this.ExecuteLogAllSignals, this.CanLogAllSignals);
            this.LogObdSignal = new RacelogicCommand(this.ExecuteLogObdSignal, this.CanLogObdSignal);
            this.Ok = new RacelogicCommand(this.ExecuteOk, this.CanExecuteOk);
        }

        /// <summary>
        /// Gets the cancel.
        /// </summary>
        /// <value>The cancel.</value>
        public ICommand Cancel { get; private set; }

        /// <summary>
        /// Gets the clear all.
        /// </summary>
        /// <value>The clear all.</value>
        public ICommand ClearAll { get; private set; }

        /// <summary>
        /// Gets the delete channel.
        /// </summary>
        /// <value>The delete channel.</value>
        public ICommand DeleteChannel { get; private set; }

        /// <summary>
        /// Gets a value indicating whether all available signals are logged.
        /// </summary>
        /// <value>The checked.</value>
        public bool LogAllChecked
        {
            get
            {
                bool allLogged = true;
                // True only when no available signal is left unlogged; an empty available list
                // also yields true.
                foreach (ObdSignal availableSignal in this.AvailableSignals.Where(s => !s.Log))
                {
                    allLogged = false;
                    break;
                }

                return allLogged;
            }
        }

        /// <summary>
        /// Gets the log all channels.
        /// </summary>
        /// <value>The log all channels.</value>
        public ICommand LogAllSignals { get; private set; }

        /// <summary>
        /// Gets the log channel.
        /// </summary>
        /// <value>The log channel.</value>
        public ICommand LogObdSignal { get; private set; }

        /// <summary>
        /// Gets the ok.
        /// </summary>
        /// <value>The ok.</value>
        public ICommand Ok { get; private set; }

        /// <summary>
        /// Gets or sets the selected channel.
        /// </summary>
        /// <value>The selected channel.</value>
        public ObdSignal SelectedSignal
        {
            get => this.selectedSignal;
            set
            {
                // Setting the same signal again does nothing, so no prompt or fresh clone happens.
                if (value == this.selectedSignal)
                {
                    return;
                }

                // Selections made while a scene is loading are ignored; clearing to null is still
                // allowed.
                if ((value != null) && ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene)
                {
                    return;
                }

                bool selectSignal = true;
                // The prompt appears only when moving to another signal with unsaved edits;
                // clearing to null drops the edits silently.
                if ((this.signalToEdit != null) && value != null && this.signalToEdit.HasChanged && !this.SuppressChangedMessage)
                {
                    // The message box is shown on the UI thread, and anything but OK keeps the
                    // current selection.
                    if (Application.Current.Dispatcher.Invoke(() => { return ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(Application.Current.MainWindow, Resources.ObdSignalHasChangedContinueWithoutSaving, Resources.Confirmation, MessageBoxButton.OKCancel) != MessageBoxResult.OK; }))
                    {
                        selectSignal = false;
                    }
                }

                if (selectSignal)
                {
                    this.selectedSignal = value;
                    this.RaisePropertyChanged("SelectedSignal");
                    // The editor works on a clone, so edits reach the selected signal only through
                    // Ok.
                    this.SignalToEdit = value == null ? null : (ObdSignal)value.Clone();
                    if (this.SignalToEdit != null)
                    {
                        // The change flag is cleared at idle priority so bindings that touch the
                        // clone during its first layout are not counted as user edits.
                        Application.Current.Dispatcher.BeginInvoke(() => this.SignalToEdit?.ClearHasChanged(), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    }
                }
                else
                {
                    // Raising the change again after the setter returns makes a bound list control
                    // move back to the signal that stayed selected.
                    Task.Run(() => this.ReSelectCurrentSignal());
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [signals available].
        /// </summary>
        /// <value><c>true</c> if [signals available]; otherwise, <c>false</c>.</value>
        public bool SignalsAvailable
        {
            get
            {
                // False once the logged count reaches the maximum, which stops Log All from adding
                // more.
                return this.Signals.Count < this.MaximumNumberOfObdSignals;
            }
        }

        /// <summary>
        /// Gets the signal to edit.
        /// </summary>
        /// <value>The signal to edit.</value>
        public ObdSignal SignalToEdit
        {
            get => this.signalToEdit;
            set
            {
                this.signalToEdit = value;
                this.RaisePropertyChanged("SignalToEdit");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has changed.
        /// </summary>
        /// <value><c>true</c> if [has changed]; otherwise, <c>false</c>.</value>
        internal bool HasChanged
        {
            get
            {
                // Any changed available signal makes the settings count as changed, whatever the
                // stored flag says.
                foreach (ObdSignal obdSignal in this.AvailableSignals.Where(s => s.HasChanged))
                {
                    return true;
                }

                return this.hasChanged;
            }

            private set => this.hasChanged = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether a newly logged signal is selected automatically.
        /// </summary>
        /// <value><c>true</c> if [auto select signal]; otherwise, <c>false</c>.</value>
        private bool AutoSelectSignal { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether [suppress changed message].
        /// </summary>
        /// <value><c>true</c> if [suppress changed message]; otherwise, <c>false</c>.</value>
        private bool SuppressChangedMessage { get; set; }

        /// <summary>
        /// Clears the has changed.
        /// </summary>
        internal void ClearHasChanged()
        {
            foreach (ObdSignal signal in this.AvailableSignals)
            {
                signal.ClearHasChanged();
            }

            this.HasChanged = false;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {
            // The handler is detached so clearing and the base reset do not raise change events as
            // if the user had edited.
            this.Signals.CollectionChanged -= this.SignalsCollectionChanged;
            // Untick and clear every logged signal before the base reset, then clear the change
            // flags it may have set.
            this.ClearAll.Execute(null);
            this.SelectedSignal = null;
            this.RaisePropertyChanged("Signals");
            base.Reset();
            this.ClearHasChanged();
            this.Signals.CollectionChanged += this.SignalsCollectionChanged;
        }

        /// <summary>
        /// Determines whether this instance can cancel.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns><c>true</c> if this instance can cancel; otherwise, <c>false</c>.</returns>
        private bool CanCancel(object param) => this.SignalToEdit != null;

        /// <summary>
        /// Determines whether this instance can clear all.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns><c>true</c> if this instance can clear all; otherwise, <c>false</c>.</returns>
        private bool CanClearAll(object param) => this.Signals.Count > 0;

        /// <summary>
        /// Determines whether this instance can delete channel.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns><c>true</c> if this instance can delete channel; otherwise, <c>false</c>.</returns>
        private bool CanDeleteChannel(object param) => param is ObdSignal;

        /// <summary>
        /// Determines whether this instance can executeok.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns><c>true</c> if this instance can execute ok; otherwise, <c>false</c>.</returns>
        private bool CanExecuteOk(object param) => this.signalToEdit != null;

        /// <summary>
        /// Determines whether this instance can log all channels.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns><c>true</c> if this instance [can log all channels] the specified parameter; otherwise, <c>false</c>.</returns>
        private bool CanLogAllSignals(object param) => this.LogAllChecked || this.SignalsAvailable;

        /// <summary>
        /// Determines whether this instance can log channel.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns><c>true</c> if this instance [can log channel] the specified parameter; otherwise, <c>false</c>.</returns>
        private bool CanLogObdSignal(object param) => true;

        /// <summary>
        /// Executes the cancel.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void ExecuteCancel(object param) => this.SignalToEdit = (ObdSignal)this.SelectedSignal.Clone();

        /// <summary>
        /// Executes the clear all.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void ExecuteClearAll(object param)
        {
            // Unticking every available signal keeps each Log flag in step with the emptied list.
            foreach (ObdSignal signal in this.AvailableSignals.Where(s => s.Log))
            {
                signal.Log = false;
            }

            // Selection is cleared before the list so the removed signal is not left selected.
            this.SelectedSignal = null;
            this.Signals.Clear();
            this.RaisePropertiesChanged();
        }

        /// <summary>
        /// Executes the delete channel.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void ExecuteDeleteChannel(object param)
        {
            // Clearing Log first sends the signal down the removal path of LogObdSignal, which
            // also drops the selection if it was this signal.
            ObdSignal channel = param as ObdSignal;
            channel.Log = false;
            this.LogObdSignal.Execute(channel);
            channel.Log = false;
        }

        /// <summary>
        /// Executes the log all channels.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void ExecuteLogAllSignals(object param)
        {
            // The parameter must be a boxed bool, the new checked state; null or any other type
            // throws.
            if ((bool)param)
            {
                // Works on a copy so the list is replaced in one step and raises fewer change
                // events than adding one at a time.
                List<ObdSignal> signals = new List<ObdSignal>(this.Signals);
                foreach (ObdSignal signal in this.AvailableSignals.Where(s => !s.Log))
                {
                    // Stops at the maximum, so signals past the limit stay unticked; for example,
                    // with 3 logged and a maximum of 5, only 2 more are added.
                    if (signals.Count >= this.MaximumNumberOfObdSignals)
                    {
                        break;
                    }

                    signal.Log = true;
                    signals.Add(signal);
                }

                this.ReplaceSignals(signals);
            }
            else
            {
                foreach (ObdSignal signal in this.AvailableSignals.Where(s => s.Log))
                {
                    signal.Log = false;
                }

                this.SelectedSignal = null;
                this.Signals.Clear();
            }

            this.RaisePropertiesChanged();
        }

        /// <summary>
        /// Executes the log channel.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void ExecuteLogObdSignal(object param)
        {
            ObdSignal channel = param as ObdSignal;
            // A ticked signal already in the list is just selected; a new one is appended and
            // selected when auto-select is on.
            if (channel.Log)
            {
                if (this.Signals.Contains(channel))
                {
                    this.SelectedSignal = this.Signals[this.Signals.IndexOf(channel)];
                }
                else
                {
                    this.Signals.Add(channel);
                    if (this.AutoSelectSignal)
                    {
                        this.SelectedSignal = this.Signals[this.Signals.Count - 1];
                    }
                }
            }
            else if (this.Signals.Contains(channel))
            {
                this.Signals.Remove(channel);
                if (channel == this.SelectedSignal)
                {
                    this.SelectedSignal = null;
                }
            }


            this.RaisePropertiesChanged();
        }

        /// <summary>
        /// Executes the ok.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void ExecuteOk(object param)
        {
            // Writes the edit copy back onto the selected signal, then marks the copy unchanged so
            // the next selection change does not prompt.
            this.SelectedSignal.Copy(this.SignalToEdit);
            this.SignalToEdit.ClearHasChanged();
        }

        /// <summary>
        /// Re selects the current signal.
        /// </summary>
        private void ReSelectCurrentSignal()
        {
            // Runs from a pool thread, so the change is marshalled to the UI thread at background
            // priority, after the rejected selection has been handled.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.RaisePropertyChanged("SelectedSignal");
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Signalses the collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void SignalsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertiesChanged();
            // Listeners get the list's ToString text as the new value.
            this.OnHasChanged?.Invoke(this, new HasChangedEventArgs("Signals", this.Signals.ToString()));
        }

        /// <summary>
        /// Raises the properties changed.
        /// </summary>
        private void RaisePropertiesChanged()
        {
            this.RaisePropertyChanged("SignalsAvailable");
            this.RaisePropertyChanged("Signals");
            this.RaisePropertyChanged("LogAllChecked");
            this.RaisePropertyChanged("AvailableSignals");
        }
        /// <summary>
        /// Gets the has changed identifier.
        /// </summary>
        /// <value>The has changed identifier.</value>
        public Guid HasChangedIdentifier => new Guid("{E606559D-16D0-4359-883E-9748258F6488}");

        /// <summary>
        /// Occurs when [on has changed].
        /// </summary>
        public event EventHandler<HasChangedEventArgs>? OnHasChanged;
    }
}
