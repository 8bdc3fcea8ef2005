/*
 * Hosts the main window. It sets up the chrome and the UI language at construction, and hooks the
 * system menu and removable-drive monitoring once the window handle exists. It then either loads a
 * scene named on the command line, or runs product selection and maximizes. It registers with the
 * weak-reference messenger for three CAN messages, turning them into a bus baud-rate change, a
 * modal signal-fixing dialog or a baud-rate warning text. Shared state lives in application
 * resources such as SceneCanvas, ViewProperties and AddToLibraryViewModel, looked up by key on
 * each use, while closing asks to save unsaved scenes and key handlers cover Escape and Ctrl+S.
 */
using ActiproSoftware.Windows.Themes;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.CanGateway;
using Racelogic.CanPackage;
using Racelogic.Core;
using Racelogic.Utilities.Win;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ZenveTec.Comms;
using ZenveTec.Messages;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec
{
    public partial class MainWindow : Window, IRecipient<CanDataBaseSignalMessage>,
                                              IRecipient<CanSignalLogStateChangedMessage>,
                                              IRecipient<CheckCanBusBaudRateMessage>
    {
        public MainWindow()
        {
            InitializeComponent();

            WindowChrome.SetChrome(this, new WindowChrome());
            // When the app starts on product selection the window is put in its normal state here;
            // OnSourceInitialized may maximize it later.
            if ((Application.Current as App).ControlToShow == MainWindowControl.ProductSelection)
            {
                WindowState = WindowState.Normal;
            }
            // RegisterAll subscribes this window to every IRecipient message type it implements,
            // here the three CAN messages, and the messenger holds it only weakly.
            WeakReferenceMessenger.Default.RegisterAll(this);
            mainMenu.SetInitialLanguage();
        }

        /// <summary>
        /// Runs once the native window handle exists, which the system menu item and the
        /// drive-change notifications need. An existing command-line file is loaded as a scene and
        /// the method returns early, so then no product selection is shown, the changed flag is not
        /// cleared and the window is not maximized here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            WindowUtils.AddAboutItemToSystemMenu(this, Properties.Resources.About + "...", () => ((About)Application.Current.Resources["About"]).IsVisible = true);
            DiskUtils.RemovableMediaRegisterForChangeNotificationsAndStartMonitoring(this, () => ((AddToLibraryViewModel)Application.Current.Resources["AddToLibraryViewModel"]).GetAvailableDrives());
            if (File.Exists((Application.Current as App).CommandLineFile))
            {
                VVBHD.LoadScene((Application.Current as App).CommandLineFile);
                return;
            }

            // The product selection dialog is modal, so the changed flag is cleared only after it
            // closes; whatever startup did to the scene then does not count as an unsaved change
            // at close.
            if ((Application.Current as App).ShowProductSelectionOnStartup)
            {
                ProductSelectionWindow w = new ProductSelectionWindow();
                w.ShowDialog();
            }
            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).ClearHasChanged();
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Reports a failed circuit database read once the first frame is drawn, then applies the
        /// language again five seconds later.
        /// </summary>
        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            // Only ever need to run once
            ContentRendered -= MainWindow_ContentRendered;

            if (((TrackMapDataBase)Application.Current.Resources["TrackMapDataBase"]).DatabaseReadFailed)
            {
                MessageBox.Show(Properties.Resources.ErrorReadingCircuitDatabase);
            }

            // The wait runs on a pool thread so the UI stays responsive; Dispatcher.Invoke is
            // needed because the menu's controls belong to the window's thread.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(5000);
                Dispatcher.Invoke(() =>
                {
                    mainMenu.SetInitialLanguage();
                });

            });
        }

        /// <summary>
        /// Chooses the bus baud rate from the vehicle database when a database signal starts
        /// logging, but only outside scene loading and only while the selected CAN settings have no
        /// selectable signals.
        /// </summary>
        public void Receive(CanSignalLogStateChangedMessage message)
        {
            if (!((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene && message.IsLogging && message.Signal.Source == CanOrBluetoothSourceType.VehicleDatabase)
            {
                if (((SceneCanvas)Application.Current.Resources["SceneCanvas"]).SelectedCanSettings is CanSettings canSettings)
                {
                    // Defaults to 500k, which also stands when no model is selected or its rate is
                    // unmapped; a model at LowSpeed125k, for example, yields Low125 and the bus is
                    // switched to 125k.
                    CanBaudRateType baudRateCandidate = CanBaudRateType.High500;
                    if (canSettings.SelectableSignals.Count == 0)
                    {
                        if (canSettings.VehicleDataBase.SelectedModel is { } selectedModel)
                        {
                            baudRateCandidate = selectedModel.BaudRate switch
                            {
                                BaudRate.LowSpeed125k => CanBaudRateType.Low125,
                                BaudRate.HighSpeed1M => CanBaudRateType.High1000,
                                BaudRate.Medium250k => CanBaudRateType.Medium250,
                                _ => CanBaudRateType.High500
                            };
                        }
                        // Assigning only on a difference avoids setting the property to the value
                        // it already holds.
                        if (canSettings.BaudRate != baudRateCandidate)
                        {
                            canSettings.BaudRate = baudRateCandidate;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blocks on a fix-signal dialog owned by the main window; only a true result sends
        /// FixCanSignalMessage with the original and the fixed signal.
        /// </summary>
        public void Receive(CanDataBaseSignalMessage message)
        {
            FixSignalWindow w = new FixSignalWindow(message.Value) { Owner = Application.Current.MainWindow };
            if (w.ShowDialog().Value)
            {
                WeakReferenceMessenger.Default.Send(FixCanSignalMessage.Create(message.Value, w.FixedSignal));
            }
        }

        /// <summary>
        /// Builds one warning line per manufacturer/model whose database baud rate differs from the
        /// bus rate carried in the message, and posts the text for that bus.
        /// </summary>
        public void Receive(CheckCanBusBaudRateMessage message)
        {
            // Only show warning if sent by selected channel
            if (message.Settings == (Application.Current.Resources["SceneCanvas"] as SceneCanvas).SelectedCanSettings)
            {
                // Collects the warning lines; the update message below is sent even when none is
                // appended, then carrying an empty string.
                var sb = new StringBuilder();
                // First break down the list into Manufacturer/Model pairs which need to be set to different baud rates if they are to be used.  
                Dictionary<string, List<string>> loggedManufacturerModels = new Dictionary<string, List<string>>();
                foreach (CanSignal canSignal in message.Signals)
                {
                    // Might as well ignore old comma separated files, as they will be experimental mode comma separated files!
                    if (canSignal.Source == CanOrBluetoothSourceType.VehicleDatabase)
                    {
                        // SourceFile joins manufacturer and model with "->", so "Make->Model"
                        // splits into ["Make", "Model"]; names are then matched by ordinal,
                        // case-sensitive equality.
                        var split = canSignal.SourceFile.Split(new[] { "->" }, StringSplitOptions.None); // separate manufacturer and model                                
                        CanBaudRateType baudRate = CanBaudRateType.High500;
                        bool addedRecord = false;
                        // Every manufacturer and model with a matching name is checked, so
                        // repeated names in the database are each compared.
                        foreach (Manufacturer m in ((VehicleEcuDataBase)message.VehicleDataBase).Data.Manufacturers.Where(man => string.Equals(man.Name, split[0])))
                        {
                            foreach (Model mod in m.Models.Where(m => string.Equals(m.Name, split[1])))
                            {
                                baudRate = mod.BaudRate switch
                                {
                                    BaudRate.HighSpeed1M => CanBaudRateType.High1000,
                                    BaudRate.Medium250k => CanBaudRateType.Medium250,
                                    BaudRate.LowSpeed125k => CanBaudRateType.Low125,
                                    _ => CanBaudRateType.High500
                                };
                                // Reset per model so a line is appended only for a pair first seen
                                // in this call.
                                addedRecord = false;
                                if (message.BaudRate != baudRate)
                                {
                                    // Worked case: a bus at High500 and two logged signals from
                                    // one model at Medium250k give one line with the localized
                                    // 250k rate; the second signal finds the model already listed
                                    // and adds nothing.
                                    if (!loggedManufacturerModels.ContainsKey(m.Name))
                                    {
                                        addedRecord = true;
                                        loggedManufacturerModels.Add(m.Name, new List<string> { mod.Name });
                                    }
                                    else if (!(loggedManufacturerModels[m.Name].Contains(mod.Name)))
                                    {
                                        addedRecord = true;
                                        loggedManufacturerModels[m.Name].Add(mod.Name);
                                    }
                                    if (addedRecord)
                                    {
                                        sb.AppendLine(string.Format(Properties.Resources.RequiredVehicleBaudRate, m.Name, mod.Name, baudRate.LocalisedString()));
                                    }
                                }
                            }
                        }
                    }
                }
                
                // Send message to update the text
                WeakReferenceMessenger.Default.Send(UpdateCanBusTextMessage.Create(message.Settings.BusName, "BaudRateWarningMessage", sb.ToString()));
            }
        }

        /// <summary>
        /// Resizing, and whatever event is wired to the EventArgs overload, resets the active menu
        /// button to None so no sub-menu stays open.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e) { ClearActiveButton(); }
        private void ClearActiveButton(object sender, EventArgs e) { ClearActiveButton(); }

        private void ClearActiveButton() { ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None; }

        /// <summary>
        /// Refuses to close while the app reports busy; with unsaved scene changes it asks
        /// Yes/No/Cancel.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = ((ViewProperties)Application.Current.Resources["ViewProperties"]).Busy.IsBusy;
            if (!e.Cancel && ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).HasChanged)
            {
                AddToLibraryViewModel vm = Application.Current.Resources["AddToLibraryViewModel"] as AddToLibraryViewModel;
                switch (ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(Application.Current.MainWindow, Properties.Resources.SaveChanges, Properties.Resources.SceneNotSaved, MessageBoxButton.YesNoCancel))
                {
                    // No lets the window close without saving.
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Yes:
                        if (vm.SaveScene.CanExecute(true))
                        {
                            // Save then need to close without being cancelled
                            e.Cancel = true;
                            // The flag is set before Execute so it is already in place when the
                            // save runs, while this close attempt itself stays cancelled.
                            VVBHD.CloseApplicationOnSave = true;
                            vm.SaveScene.Execute(null);
                        }
                        else
                        {
                            // A scene that cannot be saved shows the element error and keeps the
                            // window open.
                            AddToLibraryViewModel.ShowElementHasErrorMessage();
                            e.Cancel = true;
                        }
                        break;
                    case MessageBoxResult.Cancel:
                        e.Cancel = true;
                        break;
                }
            }

            // The Wi-Fi preview resource is disposed only when the close really proceeds, so a
            // cancelled close leaves it usable.
            if (!e.Cancel && Application.Current.Resources["WifiPreview"] is IDisposable preview)
            {
                preview.Dispose();
            }
        }

        /// <summary>
        /// Acts on key release for Escape and Ctrl+S only; every other key passes through
        /// unhandled.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    var vp = (ViewProperties)Application.Current.Resources["ViewProperties"];
                    if (((AddToLibraryViewModel)Application.Current.Resources["AddToLibraryViewModel"]).IsVisible)
                    {
                        // IgnoreEscapeKey suppresses a single Escape: it is reset after each
                        // Escape seen while the library view is visible, so the next one returns
                        // to the scene view.
                        if (!vp.IgnoreEscapeKey)
                        {
                            vp.SetActiveViewToScene.Execute(null);
                        }
                        vp.IgnoreEscapeKey = false;
                        e.Handled = true;
                    }
                    break;
                case Key.S:
                    if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                    {
                        if (((AddToLibraryViewModel)Application.Current.Resources["AddToLibraryViewModel"]).SaveScene.CanExecute(null))
                        {
                            ((AddToLibraryViewModel)Application.Current.Resources["AddToLibraryViewModel"]).SaveScene.Execute(null);
                            // Ctrl+S is marked handled only when a save actually ran; if SaveScene
                            // cannot execute, the key goes on unhandled.
                            e.Handled = true;
                        }
                    }
                    break;
                default:
                    // Ignore all other keys
                    break;
            }
        }
    }
}
