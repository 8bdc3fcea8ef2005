/*
 * Tracks which main view and which action-bar button are active and builds the content control
 * shown for each view. Setting ActiveView runs the leaving and entering work (cancelling a PiP
 * crop, redrawing system-information elements, applying a pending heart rate monitor change,
 * refreshing CAN sources or the maths channel), clears the button unless it is File, and swaps
 * CurrentContent, reusing one SceneView and disposing other views. ActiveButton and
 * SelectedChannelSection feed back into ActiveView, and messenger messages for product changes,
 * CAN clicks and close requests drive the same setters.
 */
using ActiproSoftware.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.Permissions;
using Racelogic.Utilities;
using Racelogic.Utilities.Win;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using VBoxVideo.Shared.Messages;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Contains a list of toolbox views, and the actual current view which is shown to the user.  Change active view using ActiveView property
    /// </summary>
    public class ViewProperties : BasePropertyChanged,
        IRecipient<MouseDownOnContainedElementMessage>,
        IRecipient<CloseViewRequestMessage>,
        IRecipient<ProductTypeChangedMessage>
    {
        private BusyIndicator busy;
        private ViewType activeView;
        private ActiveButtonType activeButton;
        private ChannelSettingsSection selectedChannelSection;
        internal bool IgnoreEscapeKey;
        private SceneView sceneView;

        public ActiveButtonType ActiveButton
        {
            get => activeButton;
            set
            {
                // The equality guard also stops a loop between the two setters: choosing File
                // moves ActiveView to Scene, and the ActiveView setter writes ActiveButton back
                // only when it is not File.
                if (value != activeButton)
                {
                    activeButton = value;
                    RaisePropertyChanged(nameof(ActiveButton));
                    if(value == ActiveButtonType.File)
                    {
                        ActiveView = ViewType.Scene;
                    }
                }
            }
        }

        /// <summary>
        /// Called by the action bar buttons: selects the button, or clears it when it is already
        /// selected, so a second click closes its sub-menu.
        /// </summary>
        internal void ToggleActiveButton(ActiveButtonType button)
        {
            // E.g. clicking File twice: the first call selects File and shows the scene, the
            // second sets None and leaves the view as it is.
            ActiveButton = ActiveButton == button ? ActiveButtonType.None : button;
        }

        public ViewType ActiveView
        {
            get => activeView;
            set
            {
                // Only a real change runs the steps below, so reassigning the current view neither
                // rebuilds its content nor clears the button.
                if (value != activeView)
                {
							var sceneCanvas = (SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"];
							// Leaving the PiP view while the selected PiP element is mid-crop
							// cancels that crop; this has to run before activeView is overwritten,
							// because the check reads the view being left.
							if (activeView == ViewType.PictureInPicture && sceneCanvas.SelectedElement != null && sceneCanvas.SelectedElement.ElementType == Settings.ElementType.PiP && ((PictureInPictureElement)sceneCanvas.SelectedElement).IsCropping)
							{
								((PictureInPictureElement)sceneCanvas.SelectedElement).CancelCrop.Execute(null);
							}
							activeView = value;
                    RaisePropertyChanged(nameof(ActiveView));
                    if (value == ViewType.Scene)
                    {
								// On return to the scene, elements showing the logging-active,
								// media-available or free-space system values are invalidated so
								// they redraw; elements with no parameter are skipped.
								foreach (var item in sceneCanvas.AvailableElements.Where(e=> e.Parameter.ParameterSource == ParameterSourceType.SystemInformation))
								{
									if (item.Parameter.Parameter != null)
									{
											var parameter = (SystemInformationParameterSourceType)item.Parameter.Parameter;
											if (parameter == SystemInformationParameterSourceType.LoggingActiveFlag ||
												 parameter == SystemInformationParameterSourceType.MediaAvailableFlag ||
												 parameter == SystemInformationParameterSourceType.FreeSpaceBytes)
											{
												item.InvalidateVisual();
											}
									}	
								}
                        // A heart rate monitor change made while another view was shown is applied
                        // here with the current enabled setting, and the flag is cleared so it is
                        // applied once.
                        if (HeartRateMonitorEnabledChanged)
                        {
                            HeartRateMonitorEnabledChanged = false;
									 sceneCanvas.AddRemoveHeartRateMonitor(((GeneralSettings)System.Windows.Application.Current.Resources["GeneralSettings"]).BlueTooth.IsHeartRateMonitorEnabled);
                        }
                    }
                    else
                    {
                        if (value == ViewType.CAN)
                        {
                            GetCanSources();
                        }
                        if (value == ViewType.MathsChannels)
                        {
                            ((MathsChannelSettings)System.Windows.Application.Current.Resources["MathsChannelSettings"]).UpdateChannelToEdit();
                        }
                    }
                    // File keeps its selection because the ActiveButton setter itself moves to
                    // Scene when File is chosen; clearing it here would undo that click.
                    if (ActiveButton != ActiveButtonType.File)
                    {
                        ActiveButton = ActiveButtonType.None;
                    }
                    // Content is swapped last, after the button and the per-view refresh work.
                    SetCurrentContent(value); 
                }
            }
        }

        public BusyIndicator Busy
        {
            get => busy;
            private set => busy = value;
        }

        public ContentControl CurrentContent { get; private set; }

        public ContentControl CurrentChannelContent { get; private set; }

        public ChannelSettingsSection SelectedChannelSection
        {
            get => selectedChannelSection;
            set
            {
                // There is no equality guard, so each assignment rebuilds the channel content and
                // raises both notifications, even for the same section.
                selectedChannelSection = value;
                RaisePropertyChanged(nameof(SelectedChannelSection));
                // Cleared first so the default case leaves no channel content; each known section
                // makes a new view and also moves ActiveView, which builds its own separate
                // CurrentContent.
                CurrentChannelContent = null;
                switch (selectedChannelSection)
                {
                    case ChannelSettingsSection.Can:
                        // ActiveView changes to CAN before the CanView is created, so CAN sources
                        // are already refreshed at that point.
                        ActiveView = ViewType.CAN;
                        CurrentChannelContent = new CanView { Margin = new Thickness(5) };
                        break;
                    case ChannelSettingsSection.MathsChannels:
                        CurrentChannelContent = new MathsChannelView { Margin = new Thickness(5) };
                        ActiveView = ViewType.MathsChannels;
                        break;
                    case ChannelSettingsSection.Obd:
                        CurrentChannelContent = new ObdView() { Margin = new Thickness(5) };
                        ActiveView = ViewType.OBD;
                        break;
                    case ChannelSettingsSection.PerformanceTests:
                        CurrentChannelContent = new PerformanceTestView() { Margin = new Thickness(5) };
                        ActiveView = ViewType.PerformanceTests;
                        break;
                    default:
                        break;
                } 	 

                   RaisePropertyChanged("CurrentChannelContent");
            }
        }

        public ICommand SetActiveViewToScene { get; private set; }

        public ViewProperties()
        {
            // Busy must exist before any update check, because FinishedCheckingForUpdates sets
            // Busy.IsBusy to false.
            Busy = new BusyIndicator();
            // When the Update instance reports a check in progress, CheckForUpdates subscribes to
            // its completion and calls the check again as a non-manual check.
            if (Update.Instance.CheckingForUpdates)
            {
                CheckForUpdates();
            }
            SetActiveViewToScene = new Racelogic.Core.Win.RacelogicCommand(ExecuteSetActiveViewToScene, CanSetActiveViewToScene);
            // The first content is set at ApplicationIdle priority from the default activeView,
            // which never went through the ActiveView setter and so never built content on its
            // own.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => SetCurrentContent(activeView)), DispatcherPriority.ApplicationIdle);
            // RegisterAll registers the three Receive methods below with the weak-reference
            // messenger.
            WeakReferenceMessenger.Default.RegisterAll(this);
            ((GeneralSettings)System.Windows.Application.Current.Resources["GeneralSettings"]).BlueTooth.SubscribeToPropertyChanged(BluetoothPropertyChanged);
        }

        /// <summary>
        /// Set by BluetoothPropertyChanged and consumed only when ActiveView changes to Scene.
        /// </summary>
        private bool HeartRateMonitorEnabledChanged { get; set; }

        internal void CheckForUpdates(bool isManualCheck = false)
        {
            // The handler is attached before the check starts so its completion is not missed; the
            // handler detaches itself when it runs.
            Update.Instance.FinishedCheckingForUpdates += FinishedCheckingForUpdates;
            Update.Instance.CheckForUpdates(isManualCheck);
        }

        internal void Reset()
        {
            // Selecting CAN moves ActiveView to CAN and refreshes CAN sources; that leaves the
            // view away from Scene, so the command's can-execute condition holds on the next line.
            SelectedChannelSection = ChannelSettingsSection.Can;
            SetActiveViewToScene.Execute(null);
        }

        /// <summary>
        /// Zooms the scene, pip and lap timing views.
        /// </summary>
        /// <param name="key">Zooms in/out if the key is '+', '=' or '-', '_' or their numeric keypad equivalents</param>
        internal void Zoom(Key key)
        {
            if (ActiveView == ViewType.Scene || ActiveView == ViewType.LapTiming || ActiveView == ViewType.PictureInPicture)
            {
                var sc = (SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"];
                // Each zoom level is paired with a number: its enum value, or the current fit
                // scale for FitToScreen. E.g. with levels 50, 100 and 200 and a fit scale of 75,
                // sorting gives 50, 75, 100, 200; from 100, plus picks 200 and minus picks
                // FitToScreen.
                var vals = Enum.GetValues(typeof(ZoomLevelType))
                    .Cast<ZoomLevelType>()
                    .Select(z => z == ZoomLevelType.FitToScreen ? (z, sc.ZoomToFitScale) : (z, (int)z)).ToList();
                vals.Sort((a, b) => a.Item2.CompareTo(b.Item2));
                // currentZoom is the pair for the canvas's present level, looked up by enum value.
                var currentZoom = vals.First(z => z.Item1 == sc.ZoomLevel);

                switch (key)
                {
                    case Key.OemPlus:
                    case Key.Add:
                        if (vals.Any(z => z.Item2 > currentZoom.Item2))
                        {
                            // vals is sorted ascending, so the first entry above the current value
                            // is the next larger step and the last below it the next smaller; at
                            // either end the level is unchanged.
                            sc.ZoomLevel = vals.First(z => z.Item2 > currentZoom.Item2).Item1;
                        }
                        break;
                    case Key.OemMinus:
                    case Key.Subtract:
                        if (vals.Any(z => z.Item2 < currentZoom.Item2))
                        {
                            sc.ZoomLevel = vals.Last(z => z.Item2 < currentZoom.Item2).Item1;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Subscribed in the constructor to the Bluetooth settings.
        /// </summary>
        private void BluetoothPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the enabled flag is watched; the change is applied the next time ActiveView
            // changes to Scene.
            if (string.Equals(e.PropertyName, nameof(BluetoothSettings.IsHeartRateMonitorEnabled)))
            {
                HeartRateMonitorEnabledChanged = true;
            }
        }

        /// <summary>
        /// The command is disabled while the scene is already the active view.
        /// </summary>
        private bool CanSetActiveViewToScene(object param) => ActiveView != ViewType.Scene;

        private void ExecuteSetActiveViewToScene(object param)
        {
            ActiveView = ViewType.Scene;
            // ActiveButton is cleared explicitly because the ActiveView setter leaves File
            // selected.
            ActiveButton = ActiveButtonType.None;
            var sceneCanvas = (SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"];
            // Returning to the scene also deselects any element on the canvas.
            sceneCanvas.SelectedElement = null;
        }

        private void FinishedCheckingForUpdates(object sender, EventArgs e)
        {
            // Detaching here means each CheckForUpdates call adds one handler that fires once.
            Update.Instance.FinishedCheckingForUpdates -= FinishedCheckingForUpdates;
            Busy.IsBusy = false;
        }

        private SceneView SceneView
        {
            get
            {
                // Created on first use and then kept, so the scene, lap timing and PiP views all
                // show the same SceneView instance.
                return sceneView ??= new SceneView();
            }
        }

        private void SetCurrentContent(ViewType value)
        {
            // Runs before the switch so any previous non-scene view is disposed before a new one
            // is made.
            ClearExistingContent(value);
            switch (value)
            {
                case ViewType.Scene:
                case ViewType.LapTiming:
                case ViewType.PictureInPicture:
                    CurrentContent = SceneView;
                    break;
                case ViewType.General:
                    CurrentContent = new GeneralSettingsControl { Margin = new Thickness(5) };
                    break;
                case ViewType.PerformanceTests:
                    CurrentContent = new PerformanceTestView { Margin = new Thickness(5) };
                    break;
                case ViewType.MathsChannels:
                    CurrentContent = new MathsChannelView { Margin = new Thickness(5) };
                    break;
                case ViewType.CAN:
                    CurrentContent = new CanView { Margin = new Thickness(5) };
                    break;
                case ViewType.OBD:
                    CurrentContent = new ObdView { Margin = new Thickness(5) };
                    break;
                default:
                    (CurrentContent as IDisposable)?.Dispose();
                    CurrentContent = null;
                    break;
            }
            RaisePropertyChanged(nameof(CurrentContent));
        }

        private void ClearExistingContent(ViewType viewType)
        {            
            // The shared SceneView is left in place here; any other view is disposed if it is
            // disposable, then dropped with a change notification.
            if ((CurrentContent is SceneView) == false)
            {
                (CurrentContent as IDisposable)?.Dispose();
                CurrentContent = null;
                RaisePropertyChanged(nameof(CurrentContent));
            }
        }

        private void GetCanSources()
        {
            var canSettings = (CanSettings)System.Windows.Application.Current.Resources["CanSettings"];
            GetCanSources(canSettings);

            // The HD2 product has a second CAN settings resource, refreshed the same way.
            if (UserSettings.SelectedProduct == ProductType.HD2)
            {
                var canSettings2 = (CanSettings)System.Windows.Application.Current.Resources["CanSettings2"];
                GetCanSources(canSettings2);
            }

            void GetCanSources(CanSettings cs)
            {
                // The selected source is saved before GetAvailableCanSource so it can be put back
                // afterwards.
                CanInputSourceType sourceTypeBefore = cs.CanInputSource;
                cs.GetAvailableCanSource();
                // The earlier source is restored only when a signal is selected and the refreshed
                // list still offers that source.
                if (cs.SelectedSignal != null && cs.AvailableCanInputSource.Contains(sourceTypeBefore))
                {
                    cs.CanInputSource = sourceTypeBefore;
                }
                if (UserSettings.SelectedProduct != ProductType.HD2)
                {
                    // Bluetooth OBD signals are removed for every product other than HD2. The
                    // index advances only when a signal is kept; e.g. for A, BluetoothObd,
                    // BluetoothObd, B, i stays at 1 through both removals and then moves past B.
                    for (int i = 0; i < cs.Signals.Count;)
                    {
                        if (cs.Signals[i].Source == CanOrBluetoothSourceType.BluetoothObd)
                        {
                            cs.Signals.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }
        }

        public void Receive(ProductTypeChangedMessage message)
        {
            // A product change returns to the scene and re-reads CAN sources, since which CAN
            // settings are refreshed and whether Bluetooth OBD signals stay both depend on the
            // selected product.
            ActiveView = ViewType.Scene;
            GetCanSources();
        }

        public void Receive(MouseDownOnContainedElementMessage message)
        {
            //Coming from a CAN icon only
            if(message.Sender is CanView)
            {
                ActiveButton = ActiveButtonType.None;
            }
        }

        public void Receive(CloseViewRequestMessage message)
        {
            // Only a close request sent by CanSettings returns to the scene; requests from other
            // senders are ignored.
            if (message.Sender is CanSettings)
            {
                ExecuteSetActiveViewToScene(message.Sender);
            }
        }
    }
}
