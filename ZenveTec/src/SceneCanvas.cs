/*
 * Acts as the view model behind the scene designer. It owns the ordered list of on-canvas
 * elements, the clipboard copies, the saved element groups and the current multi-selection, and
 * ties them to shared settings objects fetched by key from Application.Current.Resources. The
 * constructor subscribes to change notifications on those settings so that edits to CAN, OBD,
 * maths, Bluetooth, static-target, geofence or performance-test data re-run
 * GetAvailableParameterSources over the elements. It also registers with the weak-reference
 * messenger to answer requests from other views. Selection, grouping, copy/paste, z-order and
 * new-scene operations all read and rewrite AvailableElements, Groups, TemporaryGroup and
 * ClipBoardElements, and dirty tracking combines a local flag with the HasChanged flags of the
 * elements and several settings objects.
 */
using ActiproSoftware.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.CanGateway;
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.Core.RacelogicCommand;
using Racelogic.DataSource;
using Racelogic.DataSource.CanFd;
using Racelogic.FileRoutines.RacelogicDataFile.VbbFile;
using Racelogic.Permissions;
using Racelogic.Utilities.Win;
using Racelogic.WPF.Controls.CAN.Messages;
using Racelogic.WPF.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;  
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using VBoxVideo.Can.Messages;
using VBoxVideo.Shared;
using VBoxVideo.Shared.Messages;
using ZenveTec.Messages;
using ZenveTec.Properties;
using ZenveTec.Settings;
using ElementType = ZenveTec.Settings.ElementType;
using Media = System.Windows.Media;

namespace ZenveTec
{
    public class SceneCanvas : BasePropertyChanged, ISceneSettings, IRecipient<IsLoadingSceneRequestMessage>, IRecipient<ProductTypeChangedMessage>, IRecipient<ShowHelpRequestMessage>
        , IRecipient<RequestElementsDependantOnSignalMessage>, IRecipient<CanSignalReplacedMessage>, IRecipient<CanBusChangedMessage>, IRecipient<LapTimingPropertyChangedMessage>
        , IRecipient<EnableCanFdRequestMessage>, IRecipient<RequestSupportedIdFormatMessage>, IRecipient<ProductChangeRequestMessage>
    {
        /// <summary>
        /// Local dirty flag for scene-level edits such as adding an element. The HasChanged getter
        /// ORs it with the flags of the elements and the settings objects, so clearing this alone
        /// does not make the scene clean.
        /// </summary>
        private bool hasChanged;
        private ImageSource scenePreviewSource;
        /// <summary>
        /// Palette indexed by a saved group's position in Groups. GetGroupColour wraps larger
        /// indexes, so with these eight brushes the group at index 8 shares Magenta with the group
        /// at index 0.
        /// </summary>
        private readonly List<Media.SolidColorBrush> GroupColours = [Media.Brushes.Magenta, Media.Brushes.Turquoise, Media.Brushes.Purple, Media.Brushes.Lime, Media.Brushes.Orange, Media.Brushes.Brown, Media.Brushes.DarkCyan, Media.Brushes.Thistle];
        /// <summary>
        /// Order matters: positions 0 and 1 are read as Camera1 and Camera2, MoveElementDownZOrder
        /// never inserts below position 2, and later positions are drawn above earlier ones.
        /// </summary>
        private ObservableCollection<Element> availableElements = new ObservableCollection<Element>();
        private Element selectedElement;
        private Size canvasSize = ISceneSettings.DefaultCanvasSize;
        /// <summary>
        /// The CAN bus currently shown for editing. Its setter moves the IsFdEnabled listener from
        /// the old object to the new one, so only one bus is watched at a time.
        /// </summary>
        private ZenveTec.Settings.CanSettings selectedCanSettings;
        private ZoomLevelType zoomLevel = ZoomLevelType.OneHundredPercent;
        
        /// <summary>
        /// Nothing in this class adds to these load-time collections. They are exposed as fixed
        /// references through the properties so that other code fills and reads the same instances.
        /// </summary>
        public IList<IMathsChannel> LoadedMathsChannels { get; } = new List<IMathsChannel>();
        public IList<ZenveTec.Settings.CanSignal> LoadedCanSignals { get; } = new List<ZenveTec.Settings.CanSignal>();
        public IList<ZenveTec.Settings.CanSignal> LoadedCanSignals2 { get; } = new List<ZenveTec.Settings.CanSignal>();
        public List<XElement> DataLoggerExtraChannels { get; } = new List<XElement>();
        public SceneElementSections LoadedSceneElements { get; } = new SceneElementSections();
        /// <summary>
        /// Percentage that replaces the zoom level whenever ZoomLevel's numeric value is 0. See
        /// CurrentZoomScale and EffectiveZoomPercent.
        /// </summary>
        private int zoomToFitScale = 100;

        internal double ImageScaleFactor { get; }= 0.1;
        /// <summary>
        /// Grid, snapping, mouse-action and auto-update values are read and written through this
        /// user settings resource instead of fields of this class, so they are kept with the user's
        /// preferences and not with the scene.
        /// </summary>
        private UserSettings MySettings { get; } = (UserSettings)Application.Current.Resources["UserSettings"];

        /// <summary>
        /// IsCreated stays false until an instance finishes its non-designer wiring in the instance
        /// constructor.
        /// </summary>
        static SceneCanvas() =>
            IsCreated = false;

        /// <summary>
        /// Wires commands and settings listeners once per instance. In the designer all of that is
        /// skipped, and the group lists and commands stay null. The messenger registrations at the
        /// end still run in every case.
        /// </summary>
        public SceneCanvas()
        {
            // Reads the default value of the IsInDesignMode property, which is true only when the
            // designer hosts the control. The resource lookups below depend on the running
            // application.
            if (!(bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof (DependencyObject)).DefaultValue)
            {
                TemporaryGroup = new List<WeakReference>();
                ClipBoardElements = new List<Element>();
                Groups = new List<List<WeakReference>>();
                IsLoadingScene = false;
                // Shares CanRemoveFromGroup as its guard, so the command is enabled only for an
                // element that already belongs to a saved group. ExecuteAddGroupToLibrary needs
                // that same group.
                AddGroupToLibrary = new RacelogicCommand(ExecuteAddGroupToLibrary, CanRemoveFromGroup);
                AddToGroup = new RacelogicCommand(ExecuteAddToGroup, CanAddToGroup);
                RemoveFromGroup = new RacelogicCommand(ExecuteRemoveFromGroup, CanRemoveFromGroup);
                ResetZoom = new RacelogicCommand(ExecuteResetZoom, CanResetZoom);
                ZoomIn = new RacelogicCommand(ExecuteZoomIn, CanZoomIn);
                ZoomOut = new RacelogicCommand(ExecuteZoomOut, CanZoomOut);                                
                UndoChange = new RacelogicCommand(ExecuteUndoChange, CanUndoChange);
                RedoChange = new RacelogicCommand(ExecuteRedoChange, CanRedoChange);
                NewScene = new RacelogicCommand(ExecuteNewScene, CanExecuteNewScene);
                // Uses the same guard as NewScene, so importing and starting a new scene are both
                // unavailable while ViewProperties reports busy.
                ImportScene = new RacelogicCommand(ExecuteImportScene, CanExecuteNewScene);
  
                LaunchMindTouch = new RacelogicCommand(ExecuteLaunchMindTouch, CanLaunchMindTouch);

                ViewProperties = (ViewProperties)Application.Current.Resources["ViewProperties"];
                // Moves the selection to the element type that matches the newly active view. The
                // LapTiming view takes the first unselected Track element. The PictureInPicture
                // view takes the first visible, unselected PiP element, but only when the current
                // selection is not already a PiP.
                ViewProperties.PropertyChanged += delegate(object s, PropertyChangedEventArgs e)
                {
                    if (string.Equals(e.PropertyName, "ActiveView"))
                    {
                        if (ViewProperties.ActiveView == ViewType.LapTiming)
                        {
                            foreach (Element element in AvailableElements)
                            {
                                if (!element.IsSelected && element.ElementType == ElementType.Track)
                                {
                                    SelectedElement = element;
                                    break;
                                }
                            }
                        }
                        else if (ViewProperties.ActiveView == ViewType.PictureInPicture && (SelectedElement == null || SelectedElement.ElementType != ElementType.PiP))
                        {
                            foreach (Element element in AvailableElements)
                            {
                                if (!element.IsSelected && element.ElementType == ElementType.PiP && ((UIElement)element).IsVisible)
                                {
                                    SelectedElement = element;
                                    break;
                                }
                            }
                        }
                        // Raised for every view change, because the SelectedElement getter returns
                        // null outside the Scene, LapTiming and PictureInPicture views even when
                        // the stored element is unchanged.
                        RaisePropertyChanged("SelectedElement");
                    }
                };

                // Keeps the canvas in step with the output video format. 1920x1080 and 1280x720
                // map directly to the canvas size; any other format shows a message and leaves the
                // previous size in place.
                GeneralSettings.Video.PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
                {
                    if (string.Equals(e.PropertyName, "Format"))
                    {
                        switch (GeneralSettings.Video.Format)
                        {
                            case VideoFormatType.Hd1920x1080:
                                CanvasSize = new Size(1920, 1080);
                                break;
                            case VideoFormatType.Hd1280x720:
                                CanvasSize = new Size(1280, 720);
                                break;
                            default:
                                ActiproSoftware.Windows.Controls.ThemedMessageBox.Show("SceneCanvas - VideoFormat not recognised.");
                                break;
                        }
                    }
                };

                // Any Bluetooth setting change can add or remove parameter sources, such as
                // heart-rate values, so every element's source list is rebuilt.
                GeneralSettings.BlueTooth.SubscribeToPropertyChanged(BluetoothPropertyChanged);

                // A change of SerialApplication rebuilds the parameter sources. A HasChanged
                // notification is re-raised so bindings to this class's aggregate HasChanged
                // re-read it.
                GeneralSettings.PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
                {
                    if (string.Equals(e.PropertyName, "SerialApplication"))
                    {
                        GetAvailableParameterSources();
                    }
                    else if (string.Equals(e.PropertyName, "HasChanged"))
                    {
                        RaisePropertyChanged("HasChanged");
                    }
                };

                // Ignored while a scene is loading, so values read from a file do not trigger the
                // CAN prompts below.
                GeneralSettings.VbController.PropertyChanged += delegate(object s, PropertyChangedEventArgs e)
                {
                    if (!IsLoadingScene)
                    {
                        VbControllerSettings controller = s as VbControllerSettings;
                        // This branch requires the source to be Fia, so the check inside
                        // is always true and the else branch below is never reached.
                        if (controller != null && string.Equals(e.PropertyName, "VBoxSource") && controller.VBoxSource == VboxSourceType.Fia)
                        {
                            // Bus 1's CAN settings, fetched from the same resource key that the
                            // CanSettings property reads.
                            CanSettings applicationCan = (CanSettings)Application.Current.Resources["CanSettings"];
                            if (controller.VBoxSource == VboxSourceType.Fia)
                            {
                                if (applicationCan.BaudRate != CanBaudRateType.NOMINAL_1000)
                                {
                                    // The user is asked to switch the CAN bus to 1000 kbit/s.
                                    // Declining reverts the controller source to GNSS so
                                    // the two settings never disagree.
                                    if (ThemedMessageBox.Show($"{string.Format(NotTranslated.FiaBaudRateRequired, CanBaudRateType.NOMINAL_1000.LocalisedString())}{Environment.NewLine}{Resources.ChangeNowQuery}", Resources.Confirmation, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                    {
                                        applicationCan.BaudRate = CanBaudRateType.NOMINAL_1000;
                                    }
                                    else
                                    {
                                        controller.VBoxSource = VboxSourceType.GNSS;
                                    }
                                }
                            }
                            else
                            {
                                StringBuilder message = new StringBuilder();
                                if (applicationCan.BaudRate != CanBaudRateType.NOMINAL_1000)
                                {
                                    message.AppendLine(string.Format(NotTranslated.VBoxCanBaudRateRequired, CanBaudRateType.NOMINAL_1000.LocalisedString()));
                                }
                                if (!applicationCan.IsTerminated)
                                {
                                    message.AppendLine(NotTranslated.VBoxCanTerminationRequired);
                                }
                                if (!applicationCan.SendAcknowledge)
                                {
                                    message.AppendLine(NotTranslated.VBoxCanSendAcknowledgeRequired);
                                }
                                if (message.Length > 0)
                                {
                                    message.AppendLine(Resources.ChangeNowQuery);
                                    if (ThemedMessageBox.Show(message.ToString(), Resources.Confirmation, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                    {
                                        applicationCan.BaudRate = CanBaudRateType.NOMINAL_1000;
                                        applicationCan.SendAcknowledge = true;
                                        applicationCan.IsTerminated = true;
                                    }
                                    else
                                    {
                                        controller.VBoxSource = VboxSourceType.GNSS;
                                    }
                                }
                            }
                        }
                    }
                };
                // The static-target enable flag, any static-target property and any change to the
                // geofence region list all alter the available sources, so each one triggers a
                // rebuild.
                GeneralSettings.VBox.PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
                {
                    if (string.Equals(e.PropertyName, "IsStaticTargetEnabled"))
                        GetAvailableParameterSources();
                };

                GeneralSettings.VBox.StaticTarget.PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
                {
                    GetAvailableParameterSources();
                };

                GeneralSettings.VBox.GeoFencing.Regions.CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e)
                {
                    GetAvailableParameterSources();
                };

                ((ObdSettings)Application.Current.Resources["ObdSettings"]).Signals.CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e)
                {
                    // Adding or removing an OBD signal changes both the sources an element can
                    // show and the scene's dirty state.
                    GetAvailableParameterSources();
                    RaisePropertyChanged("HasChanged");
                };

                // Both CAN buses get the same listeners through the local function below, so
                // signals on either bus refresh the element sources.
                InitialiseCanSettings(CanSettings);
                InitialiseCanSettings(CanSettings2);
                ((MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"]).Equations.CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e)
                {
                    // Only valid equations appear in MathsChannels, so any change to the equation
                    // list rebuilds the sources and marks the scene changed.
                    GetAvailableParameterSources();
                    RaisePropertyChanged("HasChanged");
                };

                ((PerformanceTestSetup)Application.Current.Resources["PerformanceTestSettings"]).PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
                {
                    // Only the AvailablePerformanceTest property affects what elements can show.
                    // Other property changes on the performance test setup are ignored here.
                    if (string.Equals(e.PropertyName, "AvailablePerformanceTest"))
                    {
                        GetAvailableParameterSources();
                        RaisePropertyChanged("HasChanged");
                    }
                };

                // Computed once at construction from the selected product and its registration
                // state.
                UpdateShowElementExtraParameters();

                // Set last, so IsCreated is true only after every listener above is attached.
                IsCreated = true;
            }
            // A change to SignalsInUse alters which signals elements may bind to. A change to the
            // signal list itself also makes the scene dirty.
            void InitialiseCanSettings(ZenveTec.Settings.CanSettings can)
            {
                can.PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
                {
                    CanSettings cs = s as CanSettings;
                    if (string.Equals(e.PropertyName, "SignalsInUse"))
                    {
                        GetAvailableParameterSources();
                    }
                };

                can.Signals.CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e)
                {
                    GetAvailableParameterSources();
                    RaisePropertyChanged("HasChanged");
                };
            }
            // RegisterAll subscribes this instance for every IRecipient interface it implements.
            // The messenger holds it weakly, so no matching unregister is required.
            WeakReferenceMessenger.Default.RegisterAll(this);
            // Messages of type CanSettings sent with the token "SceneCanvas_CanSettings" are
            // routed to ActOnMessage rather than to a Receive overload.
            WeakReferenceMessenger.Default.Register<CanSettings, string>(this, "SceneCanvas_CanSettings", this.ActOnMessage);
        }

        public void Receive(IsLoadingSceneRequestMessage message)
        {
            // Lets other components ask, through the messenger, whether a scene load is in
            // progress without holding a reference to this instance.
            message.Reply(IsLoadingScene);
        }

        public ICommand AddGroupToLibrary { get; private set; }

        public ICommand AddToGroup { get; private set; }

        /// <summary>
        /// Stored in user settings. A real change also switches AutoTestValue on or off; setting
        /// the same value again does nothing.
        /// </summary>
        public bool AutoUpdateElement
        {
            get
            {
                return MySettings.AutoUpdateElements;
            }
            set
            {
                if (MySettings.AutoUpdateElements != value)
                {
                    MySettings.AutoUpdateElements = value;
                    RaisePropertyChanged("AutoUpdateElement");
                    AutoTestValue.IsEnabled = value;
                }
            }
        }

        public ObservableCollection<Element> AvailableElements
        {
            get
            {
                return availableElements;
            }
            set
            {
                availableElements = value;
            }
        }
        /// <summary>
        /// The interface sees the same collection typed as read-only ISceneElement items, so scene
        /// code can read the elements without changing them.
        /// </summary>
        IReadOnlyList<ISceneElement> ISceneSettings.AvailableElements => availableElements;

        /// <summary>
        /// Null unless there are at least two elements. With exactly one element, both Camera1 and
        /// Camera2 return null even though index 0 exists.
        /// </summary>
        public Element Camera1
        {
            get
            {
                if (availableElements.Count <= 1)
                {
                    return null;
                }
                return availableElements[0];
            }
        }

        public Element Camera2
        {
            get
            {
                if (availableElements.Count <= 1)
                {
                    return null;
                }
                return availableElements[1];
            }
        }

        public ZenveTec.Settings.CanSettings SelectedCanSettings
        {
            get
            {
                return selectedCanSettings;
            }
            // Ordering matters: the old object is unsubscribed before the field changes, and the
            // new one is subscribed afterwards. ID formats are pushed only when the object is the
            // application's CanSettings type, and a SelectedCanBusChanged message is broadcast
            // with the CanSettings token on every real change.
            private set
            {
                if (value != this.selectedCanSettings)
                {
                    if (this.selectedCanSettings != null)
                    {
                        this.selectedCanSettings.PropertyChanged -= this.SelectedCanSettings_PropertyChanged;
                    }
                    selectedCanSettings = value;
                    if (this.selectedCanSettings != null)
                    {
                        this.selectedCanSettings.PropertyChanged += this.SelectedCanSettings_PropertyChanged;
                        if (this.selectedCanSettings is CanSettings)
                        {
                            this.UpdateSupportedIdFormats(UserSettings.SelectedProduct, this.selectedCanSettings);
                        }
                    }
                    RaisePropertyChanged("SelectedCanSettings");
                    WeakReferenceMessenger.Default.Send(InformationMessage.Create(ZenveTec.CanSettings.SelectedCanBusChanged), ZenveTec.CanSettings.Token);
                }
            }
        }

        /// <summary>
        /// Toggling CAN FD changes which ID formats are valid on the bus, so the list is re-sent
        /// for the current product.
        /// </summary>
        private void SelectedCanSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, nameof(SelectedCanSettings.IsFdEnabled)))
            {
                this.UpdateSupportedIdFormats(UserSettings.SelectedProduct, this.SelectedCanSettings);
            }
        }

        /// <summary>
        /// Combines the bus record from GetBusId with the format list from GetSupportedIdFormats
        /// into one message. Objects of other CanSettings types send nothing.
        /// </summary>
        private void UpdateSupportedIdFormats(ProductType product, ZenveTec.Settings.CanSettings canSettings)
        {
            if (canSettings is CanSettings canSettings1)
            {
                WeakReferenceMessenger.Default.Send(SetSupportedIdFormatMessage.Create(this.GetBusId(product, canSettings1.BusName), this.GetSupportedIdFormats(product, canSettings.IsFdEnabled)));
            }
        }

        /// <summary>
        /// Only HD1 has two bus records. Any bus name other than "CAN Bus 2" maps to bus 1,
        /// and every other product uses the single configurable bus.
        /// </summary>
        private RecordId GetBusId(ProductType product, string busName)
        {
            if (product == ProductType.HD1)
            {
                if (!string.Equals(busName, "CAN Bus 2"))
                {
                    return RecordId.CanBusVideoDash1;
                }
                return RecordId.CanBusVideoDash2;
            }
            return RecordId.CanBusConfigurable;
        }

        /// <summary>
        /// FD-specific and flexible ID formats are offered only on HD1 with CAN FD enabled.
        /// </summary>
        private List<IdFormatType> GetSupportedIdFormats(ProductType product, bool isFdEnabled)
        {
            // Each call builds a new list, so a receiver can change its copy freely. For example,
            // HD1 with FD enabled gets 7 formats, and HD1 without FD or any other product gets the
            // first 4.
            if (product == ProductType.HD1 && isFdEnabled)
            {
                return new List<IdFormatType> { IdFormatType.Standard, IdFormatType.OBD2, IdFormatType.Extended, IdFormatType.J1939, IdFormatType.Flexible, IdFormatType.StandardFd, IdFormatType.ExtendedFd };
            }

            return new List<IdFormatType> { IdFormatType.Standard, IdFormatType.OBD2, IdFormatType.Extended, IdFormatType.J1939 };
        }

        /// <summary>
        /// Each get looks the resource up again, so callers always get whatever object is currently
        /// stored under "CanSettings". Assignments to the property have no effect.
        /// </summary>
        public ZenveTec.Settings.CanSettings CanSettings
        {
            get
            {
                return (CanSettings)Application.Current.Resources["CanSettings"];
            }
            set
            {
            }
        }

        public ZenveTec.Settings.CanSettings CanSettings2
        {
            get
            {
                return (CanSettings)Application.Current.Resources["CanSettings2"];
            }
            set
            {
            }
        }

        public Size CanvasSize
        {
            get
            {
                return canvasSize;
            }
            // Always raises CanvasSize, even if the new size equals the old one.
            private set
            {
                canvasSize = new Size(value.Width, value.Height);
                RaisePropertyChanged("CanvasSize");
            }
        }

        /// <summary>
        /// True when any element already shows the GNSS ComboG value; see ElementWithParameter.
        /// </summary>
        public bool ComboGRequired
        {
            get
            {
                return ElementWithParameter(ParameterSourceType.Gnss, GpsParameterSourceType.ComboG);
            }
            set
            {

            }
        }

        public ZenveTec.Settings.GeneralSettings GeneralSettings
        {
            get
            {
                return (GeneralSettings)Application.Current.Resources["GeneralSettings"];
            }
            set
            {
            }
        }

        public GridSpacingType GridSpacing
        {
            get
            {
                return MySettings.GridSpacing;
            }
            set
            {
                MySettings.GridSpacing = value;
                RaisePropertyChanged("GridSpacing");
            }
        }

        public bool HasChanged
        {
            // Any dirty element returns true at once, before the settings flags are checked. The
            // settings objects are looked up by key on every read, so this getter does no caching.
            get
            {
                foreach (Element el in availableElements.Where(e => e.HasChanged))
                {
                    return true;
                }
                if (hasChanged ||
                    ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).HasChanged ||
                    ((CanSettings)Application.Current.Resources["CanSettings"]).HasChanged ||
                    ((ObdSettings)Application.Current.Resources["ObdSettings"]).HasChanged ||
                    ((LapTimingProperties)Application.Current.Resources["LapTimingProperties"]).HasChanged ||
                    ((MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"]).HasChanged ||
                    ((PerformanceTestSetup)Application.Current.Resources["PerformanceTestSettings"]).HasChanged ||
                    ((PictureInPictureProperties)Application.Current.Resources["PictureInPictureProperties"]).HasChanged)
                {
                    return true;
                }
                return false;
            }
            // Writes only the local flag. The raised HasChanged notification makes bindings
            // re-evaluate the full aggregate in the getter.
            private set
            {
                hasChanged = value;
                RaisePropertyChanged("HasChanged");
            }
        }

        /// <summary>
        /// These three flags ask whether any element shows the given heart-rate monitor value.
        /// </summary>
        public bool HrmBpmRequired
        {
            get
            {
                return ElementWithParameter(ParameterSourceType.HeartRateMonitor, HeartRateMonitorParameterSourceType.BeatsPerMinute);
            }
            set
            {
            }
        }

        public bool HrmFlagsRequired
        {
            get
            {
                return ElementWithParameter(ParameterSourceType.HeartRateMonitor, HeartRateMonitorParameterSourceType.Flags);
            }
            set
            {
            }
        }

        public bool HrmJoulesRequired
        {
            get
            {
                return ElementWithParameter(ParameterSourceType.HeartRateMonitor, HeartRateMonitorParameterSourceType.EnergyUsedJoules);
            }
            set
            {
            }
        }

        public ICommand ImportScene { get; private set; }

        public LapTimingSettings LapTimingSettings
        {
            get
            {
                return (LapTimingProperties)Application.Current.Resources["LapTimingProperties"];
            }
            set
            {
            }
        }

        public ICommand LaunchMindTouch { get; private set; }

        /// <summary>
        /// Builds a new list on every read and leaves out equations with HasError. For example,
        /// three equations with one error yield two channels.
        /// </summary>
        public List<IMathsChannel> MathsChannels
        {
            get
            {
                List<IMathsChannel> availableMathsChannels = [];
                MathsChannelSettings mathsChannelSettings = (MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"];
                if (mathsChannelSettings != null && mathsChannelSettings.Equations != null)
                {
                    foreach (MathsChannelEquation equation in mathsChannelSettings.Equations.Where(e => !e.HasError))
                    {
                        availableMathsChannels.Add(equation);
                    }
                }
                return availableMathsChannels;
            }
            set
            {

            }
        }

        /// <summary>
        /// Always null; assignments have no effect.
        /// </summary>
        public XElement LoadedLapTimingElement
        {
            get
            {
                return null;
            }
            set
            {

            }
        }

        public ICommand NewScene { get; private set; }

        public ZenveTec.Settings.ObdSettings ObdSettings
        {
            get
            {
                return (ObdSettings)Application.Current.Resources["ObdSettings"];
            }
            set
            {

            }
        }

        public IPerformanceTestSettings PerformanceTestSettings => (PerformanceTestSetup)Application.Current.Resources["PerformanceTestSettings"];

        public ZenveTec.Settings.PictureInPictureProperties PictureInPictureSettings
        {
            get
            {
                return (PictureInPictureProperties)Application.Current.Resources["PictureInPictureProperties"];
            }
            set
            {

            }
        }

        public ICommand RedoChange { get; private set; }

        public ICommand RemoveFromGroup { get; private set; }

        public ICommand ResetZoom { get; private set; }

        public SceneLeftMouseButtonActionType SceneLeftMouseButtonAction
        {
            get
            {
                return MySettings.SceneLeftMouseButtonAction;
            }
            set
            {
                MySettings.SceneLeftMouseButtonAction = value;
                RaisePropertyChanged("SceneLeftMouseButtonAction");
            }
        }

        public SceneMouseWheelActionType SceneMouseWheelAction
        {
            get
            {
                return MySettings.SceneMouseWheelAction;
            }
            set
            {
                MySettings.SceneMouseWheelAction = value;
                RaisePropertyChanged("SceneMouseWheelAction");
            }
        }

        public ImageSource ScenePreviewSource
        {
            get
            {
                return scenePreviewSource;
            }
            // While a preview image is set, the adorner layer over SceneDesigner is hidden so
            // selection and group adorners do not draw over it. Clearing the preview with null
            // shows them again. GetAdornerLayer returns null when no layer exists, which skips the
            // change.
            set
            {
                scenePreviewSource = value;
                RaisePropertyChanged("ScenePreviewSource");
                if (SceneDesigner != null)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(SceneDesigner);
                    if (layer != null)
                    {
                        layer.Visibility = value == null ? Visibility.Visible : Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored element whatever view is active. DeleteElement uses this to clear a
        /// deleted selection even when SelectedElement would read as null.
        /// </summary>
        public Element GetSelectedElement()
        {
            return this.selectedElement;
        }

        public Element SelectedElement
        {
            get
            {
                // Only the Scene, LapTiming and PictureInPicture views show elements. Every other
                // view sees no selection.
                ViewType viewType = ViewProperties.ActiveView;
                if (viewType == ViewType.Scene || viewType == ViewType.LapTiming || viewType == ViewType.PictureInPicture)
                {
                    return selectedElement;
                }
                return null;
            }
            set
            {
                // The branches below treat parent and child elements differently. A null or parent
                // element replaces the stored selection. A selectable child is only marked
                // IsSelected and does not replace the stored parent.
                if (value != selectedElement)
                {
                    //Are we trying to select a parent element (or unselect all)?
                    if (value == null || value.IsParentElement)
                    {
                        if (selectedElement != null)
                        {
                            selectedElement.IsSelected = false;
                        }
                        selectedElement = value;
                        if (selectedElement != null && selectedElement.CanSelect)
                        {
                            selectedElement.IsSelected = true;
                        }
                        RaisePropertyChanged("SelectedElement");
                    }
                    else if (!value.IsParentElement && value.CanSelect)
                    {
                        value.IsSelected = true;
                    }
                    //Check to see if the element is in a group.
                    List<WeakReference> group = null;
                    if (value != null)
                    {
                        // The break leaves only the inner loop, so the scan continues through
                        // later groups, and the last saved group that contains the element is the
                        // one used.
                        foreach (List<WeakReference> groups in Groups)
                        {
                            foreach (WeakReference el in groups.Where(e => (Element)e.Target == value))
                            {
                                group = groups;
                                break;
                            }
                        }
                        	
                        // The temporary group is checked only when no saved group matched, so a
                        // saved group takes priority for highlighting.
                        if (group == null && TemporaryGroup.Count > 0)
                        {
                            foreach (WeakReference el in TemporaryGroup.Where(e => (Element)e.Target == value))
                            {
                                group = TemporaryGroup;
                                break;
                            }
                        }
                    }

                    // Every element is told about the group that was found. A null group, for
                    // example after clearing the selection, is passed through as well.
                    CheckForGroup(group);
                }
                else if (!IsLoadingScene && System.Windows.Input.Keyboard.FocusedElement != value)
                {
                    //The Element has already been set so something has probably changed with the focused element as it doesn't seem to set the correct border.
                    MoveHelper.ClearElementsThatCanBeMoved();
                    System.Windows.Input.Keyboard.Focus(value);
                }
            }
        }

        public bool ShowElementExtraParameters { get; private set; }

        /// <summary>
        /// These layout preferences persist through user settings and notify bindings on every
        /// assignment.
        /// </summary>
        public bool ShowGrid
        {
            get
            {
                return MySettings.ShowGrid;
            }
            set
            {
                MySettings.ShowGrid = value;
                RaisePropertyChanged("ShowGrid");
            }
        }

        public bool SnapToGrid
        {
            get
            {
                return MySettings.SnapToGrid;
            }
            set
            {
                MySettings.SnapToGrid = value;
                RaisePropertyChanged("SnapToGrid");
            }
        }

        public bool ShowTransparentElements
        {
            get
            {
                return MySettings.ShowTransparentElements;
            }
            // Bars inside a BarElement are separate visuals, so each one is invalidated as well as
            // the element itself. Otherwise bars would keep drawing with the old transparency
            // setting.
            set
            {
                MySettings.ShowTransparentElements = value;
                RaisePropertyChanged("ShowTransparentElements");
                foreach (Element el in availableElements)
                {
                    UIElement element = (UIElement)el;

                    element.InvalidateVisual();
                    BarElement barElement = element as BarElement;
                    if (barElement != null)
                    {
                        foreach (BarGraphic bar in barElement.Bars)
                        {
                            bar.InvalidateVisual();
                        }
                    }
                }
            }
        }

        public ICommand UndoChange { get; private set; }

        public ICommand ZoomIn { get; private set; }

        public ZoomLevelType ZoomLevel
        {
            get
            {
                return zoomLevel;
            }
            // Raised on every assignment, including the same value. The zoom commands read this
            // through CanExecute.
            set
            {
                zoomLevel = value;
                RaisePropertyChanged("ZoomLevel");
            }
        }

        public ICommand ZoomOut { get; private set; }

        public int ZoomToFitScale
        {
            get
            {
                return zoomToFitScale;
            }
            // InvalidateRequerySuggested makes WPF re-query CanExecute for every command, because
            // the zoom in and zoom out limits depend on this value.
            set
            {
                zoomToFitScale = value;
                RaisePropertyChanged("ZoomToFitScale");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        internal double CurrentZoomScale
        {
            // Converts a percentage into a scale factor. For example, if ZoomLevel's numeric value
            // is 0 and ZoomToFitScale is 75, the factor is 75 and the scale is 0.75. A factor of 0
            // or less gives 1.0, so the result is never zero or negative.
            get
            {
                int factor = (int)ZoomLevel == 0 ? (int)ZoomToFitScale : (int)ZoomLevel;
                return factor <= 0 ? 1.0 : factor / 100.0;
            }
        }

        internal static bool IsCreated { get; private set; }

        internal List<Element> ClipBoardElements { get; private set; }

        internal Size DesignerSize { get; set; }

        /// <summary>
        /// Saved groups. Each inner list holds weak references to parent elements, and an element's
        /// group is found by comparing each reference's Target.
        /// </summary>
        internal List<List<WeakReference>> Groups { get; private set; }

        /// <summary>
        /// While true, AddNewElement keeps TemporaryGroup, the VbController prompts are skipped,
        /// and reselecting an element does not move keyboard focus.
        /// </summary>
        internal bool IsLoadingScene { get; set; }

        internal Point? LastMousePositionOnTarget { get; set; }

        internal string SceneName { get; set; }

        internal Canvas SceneDesigner { get; set; }

        internal Point ScrollViewerOffset { get; set; }

        /// <summary>
        /// The current multi-selection, made by a drag rectangle or by group expansion. It is kept
        /// apart from Groups until AddToGroup turns it into a saved group.
        /// </summary>
        internal List<WeakReference> TemporaryGroup { get; private set; }

        private ViewProperties ViewProperties { get; set; }

        /// <summary>
        /// The decision comes from the Bluetooth settings, not from the argument. If the monitor is
        /// enabled and no HeartRate element exists, one is created. If it is disabled and the
        /// element exists, the element leaves its group and the rest of that group is regrouped
        /// before the element is deleted. For example, saved group {A, B, HR} becomes a new saved
        /// group {A, B}.
        /// </summary>
        internal void AddRemoveHeartRateMonitor(bool isHrmEnabled)
        {
            Element heartRateMonitor = AvailableElements.FirstOrDefault(e => e.ElementType == ElementType.HeartRate);
            if (((GeneralSettings)Application.Current.Resources["GeneralSettings"]).BlueTooth.IsHeartRateMonitorEnabled)
            {
                if (heartRateMonitor == null)
                {
                    AddNewElement(ElementType.HeartRate, null);
                }
            }
            else if(heartRateMonitor != null)
            {
                List<Element> groupedElements = [];
                foreach (List<WeakReference> groups in Groups)
                {
                    // Scans every saved group. When a group holds the monitor element, its other
                    // members are collected and the inner loop stops.
                    for (int i = 0; i < groups.Count; i++)
                    {
                        if ((Element)groups[i].Target == heartRateMonitor)
                        {
                            for (int j = 0; j < groups.Count; j++)
                            {
                                if ((Element)groups[j].Target != heartRateMonitor)
                                {
                                    groupedElements.Add((Element)groups[j].Target);
                                }
                            }
                            break;
                        }
                    }
                }

                // Removing the monitor removes its whole saved group, which is why the other
                // members were collected first.
                RemoveFromGroup.Execute(heartRateMonitor);
                if (groupedElements.Count != 0)
                {
                    foreach (Element el in groupedElements)
                    {
                        // The remaining members are rebuilt through the temporary group, because
                        // AddToGroup forms a new group from TemporaryGroup and then clears it.
                        AddToTemporaryGroup(el);
                    }
                    AddToGroup.Execute(null);
                }
                // Deleting after the regrouping means the new group never holds a reference to the
                // deleted element.
                heartRateMonitor.DeleteElement.Execute(true);
            }
        }

        private void BluetoothPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GetAvailableParameterSources();
        }

        /// <summary>
        /// Only elements with this source and a non-null parameter are compared, and the loop stops
        /// at the first match. Any source other than Gnss or HeartRateMonitor throws
        /// ArgumentException, even when no element matches that source, as long as the filter
        /// yields at least one element.
        /// </summary>
        private bool ElementWithParameter(ParameterSourceType parameterSource, object parameter)
        {
            bool alreadyExists = false;
            foreach (Element element in AvailableElements.Where(e => e.Parameter.ParameterSource == parameterSource && e.Parameter.Parameter != null))
            {
                switch (parameterSource)
                {
                    case ParameterSourceType.Gnss:
                        alreadyExists = (GpsParameterSourceType)parameter == (GpsParameterSourceType)element.Parameter.Parameter;
                        break;
                    case ParameterSourceType.HeartRateMonitor:
                        if (element.Parameter.Parameter != null)
                        {
                            alreadyExists = (HeartRateMonitorParameterSourceType)parameter == (HeartRateMonitorParameterSourceType)element.Parameter.Parameter;
                        }
                        break;
                    default:
                        throw new ArgumentException("ElementHasParameter - unhandled ParameterSourceType");
                }

                if (alreadyExists)
                {
                    break;
                }
            }
            return alreadyExists;
        }

        internal void GetAvailableParameterSources()
        {
            // The "as" cast yields null when the logging settings are another type, and the
            // null-conditional calls then skip the start and stop parameters.
            AdvancedLoggingSettings advancedLogging=((LoggingSettings)((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Logging).AdvancedLogging as AdvancedLoggingSettings;
            advancedLogging?.StartParameter.GetAvailableParameterSources();
            advancedLogging?.StopParameter.GetAvailableParameterSources();
        
            foreach (Element element in AvailableElements)
            {
                element.GetAvailableParameterSources();
                // Text elements also re-check whether they need an alternate display after their
                // source list changes.
                TextElement textElement = element as TextElement;
                if (textElement != null)
                {
                    textElement.CheckIfAlternateDisplayRequired();
                }
            }
        }

        /// <summary>
        /// Chooses a save name that does not collide, ignoring case, with the target collection. An
        /// empty name falls back to the element's own SaveName. Scene additions check only the
        /// scene. Additions to a given list or to the clipboard check that collection and then the
        /// scene with the possibly renamed value. For example, "speed" collides with an existing
        /// "Speed", and GetUniqueSaveName supplies the replacement.
        /// </summary>
        private string GetSaveName(Element element, string newName, bool addToAvailableElements, List<Element> elements)
        {
            if (string.IsNullOrWhiteSpace(newName))
            {
                newName = element.SaveName;
            }
            bool isSceneElements = false;
            List<Element> currentElements;
            if (addToAvailableElements)
            {
                if (elements == null)
                {
                    currentElements = availableElements.ToList();
                    isSceneElements = true;
                }
                else
                {
                    currentElements = elements;
                }
            }
            else
            {
                currentElements = ClipBoardElements;
            }

            if (currentElements != null)
            {
                // The loop body runs at most once. Finding any collision is enough to ask the
                // element for a unique name against the same collection.
                foreach (Element existingElement in currentElements.Where(e => string.Equals(e.SaveName, newName, StringComparison.OrdinalIgnoreCase)))
                {
                    newName = element.GetUniqueSaveName(currentElements);
                    break;
                }
            }

            if (!isSceneElements)
            {
                foreach (Element existingElement in availableElements.Where(e => string.Equals(e.SaveName, newName, StringComparison.OrdinalIgnoreCase)))
                {
                    newName = element.GetUniqueSaveName(availableElements.ToList());
                    break;
                }
            }

            return newName;
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher, so when it returns the new element is already
        /// the last item of its target list. CopyElement and PasteElement rely on that to
        /// initialise it. HasChanged is set even when no element could be created.
        /// </summary>
        internal void AddNewElement(ElementType elementType, object param, bool addToAvailableElements = true, List<Element> sceneElements = null, string saveName = null)
        {
            // A user addition ends any multi-selection. During a scene load, the temporary group
            // is kept.
            if (!IsLoadingScene)
            {
                TemporaryGroup.Clear();
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Element element = Element.CreateNewElement(elementType, param);
                if (element != null)
                {
                    element.SaveName= GetSaveName(element, saveName, addToAvailableElements, sceneElements);
                    // Adding anything other than a Track switches to the Scene view so that the
                    // new element is visible.
                    if (elementType != ElementType.Track)
                    {
                        ViewProperties.ActiveView = ViewType.Scene;
                    }

                    if (addToAvailableElements)
                    {
                        if (sceneElements != null)
                        {
                            sceneElements.Add(element);
                        }
                        else
                        {
                            AvailableElements.Add(element);
                            // A new Track is selected at once. Adding a PiP may change the first
                            // two positions of the list, so the camera properties are re-raised.
                            if (elementType != ElementType.PiP)
                            {
                                if (element.ElementType == ElementType.Track)
                                {
                                    SelectedElement = element;
                                }
                            }
                            else
                            {
                                RaisePropertyChanged("Camera1");
                                RaisePropertyChanged("Camera2");
                            }
                        }
                    }
                    else
                    {
                        // Clipboard elements are held here only and never appear on the canvas.
                        ClipBoardElements.Add(element);
                    }
                }

                HasChanged = true;
            }));
        }

        /// <summary>
        /// Child elements are recorded through their parent, so a group always holds parent
        /// elements. Returns true only when the parent was added, and false for a duplicate.
        /// </summary>
        internal bool AddToTemporaryGroup(Element element)
        {
            Element parentElement = element.IsParentElement ? element : (Element)element.ParentElement.Target;
            bool alreadyInGroup = false;
            foreach (WeakReference weakRef in TemporaryGroup.Where(a => (Element)a.Target == parentElement))
            {
                alreadyInGroup = true;
                break;
            }

            if (alreadyInGroup == false)
            {
                TemporaryGroup.Add(new WeakReference(parentElement));
            }
            return !alreadyInGroup;
        }

        /// <summary>
        /// Contains compares the WeakReference objects themselves, so only the identical wrapper is
        /// treated as already present.
        /// </summary>
        internal void AddToTemporaryGroup(WeakReference element)
        {
            if (!TemporaryGroup.Contains(element))
            {
                TemporaryGroup.Add(element);
            }
        }

        internal void ClearHasChanged()
        {
            // Every element and settings object is cleared first. The local flag is cleared last
            // through the setter, whose notification makes bindings read the now-clean aggregate.
            foreach (Element element in availableElements)
            {
                element.ClearHasChanged();
            }
            ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).ClearHasChanged();
            ((CanSettings)Application.Current.Resources["CanSettings"]).ClearHasChanged();
            ((ObdSettings)Application.Current.Resources["ObdSettings"]).ClearHasChanged();
            ((LapTimingProperties)Application.Current.Resources["LapTimingProperties"]).ClearHasChanged();
            ((MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"]).ClearHasChanged();
            ((PerformanceTestSetup)Application.Current.Resources["PerformanceTestSettings"]).ClearHasChanged();
            ((PictureInPictureProperties)Application.Current.Resources["PictureInPictureProperties"]).ClearHasChanged();
            HasChanged = false;
        }

        internal void CopyElement(Element elementToCopy)
        {
            // Each pass deletes the first clipboard element and relies on the delete removing it
            // from ClipBoardElements, which lets the loop end.
            while (ClipBoardElements.Count > 0)
            {
                ClipBoardElements[0].DeleteElement.Execute(true);
            }

            List<WeakReference> elementGroup = null;
            // If the element is in the temporary group, the whole temporary group is copied.
            // Otherwise the saved group that contains it is copied, and otherwise the element
            // alone.
            foreach (WeakReference element in TemporaryGroup.Where(e => (Element)e.Target == elementToCopy))
            {
                //All temporary groups will go in a new group so only one temp group to make copies for.
                elementGroup = new List<WeakReference>(TemporaryGroup.Count);
                foreach (WeakReference el in TemporaryGroup)
                {
                    elementGroup.Add(new WeakReference((Element)el.Target));
                }
                break;
            }

            if (elementGroup == null)
            {
                foreach (List<WeakReference> groups in Groups)
                {
                    foreach (WeakReference group in groups.Where(e => (Element)e.Target == elementToCopy))
                    {
                        //What group does the element belong to?
                        elementGroup = new List<WeakReference>(groups.Count);
                        foreach (WeakReference el in groups)
                        {
                            elementGroup.Add(new WeakReference((Element)el.Target));
                        }
                        break;
                    }
                    if (elementGroup != null)
                    {
                        break;
                    }
                }
            }

            // The copies are stored relative to the top-left of the copied set. For example,
            // elements at (100,50) and (40,80) give an origin of (40,50), so the copies are stored
            // at (60,0) and (0,30). A single element is stored at (0,0).
            Point point = new Point(elementToCopy.Location.X, elementToCopy.Location.Y);
            if (elementGroup == null)
            {
                //No group create a group for this one item incase the Element has a relative source.
                elementGroup = new List<WeakReference>(1) { new WeakReference(elementToCopy) };
            }
            else
            {
                //find smallest x,y values so we can work out the difference to apply.
                foreach (WeakReference el in elementGroup)
                {
                    point.X = Math.Min(point.X, ((Element)el.Target).Location.X);
                    point.Y = Math.Min(point.Y, ((Element)el.Target).Location.Y);
                }
            }

            // Each case creates a clipboard element with addToAvailableElements false and then
            // initialises the last clipboard item from the source element at its relative
            // position. Types not listed here, such as Track, PiP and HeartRate, are not copied.
            foreach (WeakReference element in elementGroup)
            {
                Element copiedElement = (Element)element.Target;

                switch (copiedElement.ElementType)
                {
                    case ElementType.Bar:
                        // For Bar, both the element parameter and addToAvailableElements are given
                        // as false.
                        AddNewElement(copiedElement.ElementType, false, false);
                        ((BarElement)ClipBoardElements[ClipBoardElements.Count - 1]).Initialise(new Point(copiedElement.Location.X - point.X, copiedElement.Location.Y - point.Y), (BarElement)copiedElement, true);
                        break;
                    case ElementType.Gauge:
                        AddNewElement(copiedElement.ElementType, null, false);
                        ((GaugeElement)ClipBoardElements[ClipBoardElements.Count - 1]).Initialise(new Point(copiedElement.Location.X - point.X, copiedElement.Location.Y - point.Y), (GaugeElement)copiedElement);
                        break;
                    case ElementType.GBall:
                        AddNewElement(copiedElement.ElementType, null, false);
                        ((GBallElement)ClipBoardElements[ClipBoardElements.Count - 1]).Initialise(new Point(copiedElement.Location.X - point.X, copiedElement.Location.Y - point.Y), (GBallElement)copiedElement);
                        break;
                    case ElementType.Graph:
                        AddNewElement(copiedElement.ElementType, null, false);
                        ((GraphElement)ClipBoardElements[ClipBoardElements.Count - 1]).Initialise(new Point(copiedElement.Location.X - point.X, copiedElement.Location.Y - point.Y), (GraphElement)copiedElement);
                        break;
                    case ElementType.Image:
                        AddNewElement(copiedElement.ElementType, copiedElement.BackgroundImage, false);
                        ((ImageElement)ClipBoardElements[ClipBoardElements.Count - 1]).Initialise(new Point(copiedElement.Location.X - point.X, copiedElement.Location.Y - point.Y), (ImageElement)copiedElement);
                        break;
                    case ElementType.Range:
                    case ElementType.Carousel:
                        AddNewElement(copiedElement.ElementType, (copiedElement.ElementType == ElementType.Carousel) ? ((RangeElement)copiedElement).CarouselBackgroundImage : null, false);
                        ((RangeElement)ClipBoardElements[ClipBoardElements.Count - 1]).Initialise(new Point(copiedElement.Location.X - point.X, copiedElement.Location.Y - point.Y), (RangeElement)copiedElement);
                        break;
                    case ElementType.Shape:
                        AddNewElement(copiedElement.ElementType, null, false);
                        ((ShapeElement)ClipBoardElements[ClipBoardElements.Count - 1]).Initialise(new Point(copiedElement.Location.X - point.X, copiedElement.Location.Y - point.Y), (ShapeElement)copiedElement);
                        break;
                    case ElementType.Text:
                        AddNewElement(copiedElement.ElementType, null, false);
                        ((TextElement)ClipBoardElements[ClipBoardElements.Count - 1]).Initialise(new Point(copiedElement.Location.X - point.X, copiedElement.Location.Y - point.Y), (TextElement)copiedElement, true);
                        break;
                    case ElementType.ColourBlock:
                        AddNewElement(copiedElement.ElementType, null, false);
                        ((ColourBlockElement)ClipBoardElements[ClipBoardElements.Count - 1]).Initialise(new Point(copiedElement.Location.X - point.X, copiedElement.Location.Y - point.Y), (ColourBlockElement)copiedElement);
                        break;
                }
            }
        }

        /// <summary>
        /// Each element decides for itself whether it belongs to the given group. Passing null
        /// together with the default flag lets elements drop any group adorner.
        /// </summary>
        internal void CheckForGroup(List<WeakReference> group, bool removeGroupAdornerIfNotFound = true)
        {
            foreach (Element element in AvailableElements)
            {
                element.CheckForGroup(group, removeGroupAdornerIfNotFound);
            }
        }

        internal void CheckForTemporaryGroup(Point? startPoint, Point? endPoint)
        {
            // Starts every sweep from an empty temporary group. Called with nulls, the sweep
            // refreshes the elements after a grouping change.
            TemporaryGroup.Clear();

            // Normalises a drag made in any direction. For example, dragging from (300,200) to
            // (100,50) gives start (100,50) and end (300,200).
            if (startPoint.HasValue && endPoint.HasValue)
            {
                Point newStart, newEnd;
                newStart = new Point();
                newEnd = new Point();
                newStart.X = Math.Min(startPoint.Value.X, endPoint.Value.X);
                newEnd.X = Math.Max(startPoint.Value.X, endPoint.Value.X);
                newStart.Y = Math.Min(startPoint.Value.Y, endPoint.Value.Y);
                newEnd.Y = Math.Max(startPoint.Value.Y, endPoint.Value.Y);
                startPoint = new Point(newStart.X, newStart.Y);
                endPoint = new Point(newEnd.X, newEnd.Y);
            }

            List<List<WeakReference>> tempGroupsToDelete = new List<List<WeakReference>>();
            // Only groupable elements are tested against the rectangle. When one is hit and
            // belongs to a saved group, the group's other members join the temporary group, so
            // grouped elements are always selected together.
            foreach (Element element in availableElements.Where(e => e.CanGroup))
            {
                if (element.CheckForTemporaryGroup(startPoint, endPoint))
                {
                    bool found = false;
                    AddToTemporaryGroup(element);
                    foreach (List<WeakReference> groups in Groups)
                    {
                        foreach (WeakReference item in groups.Where(i => (Element)i.Target == element))
                        {
                            //Add the other items of the element's group to the temporary group.
                            if (!tempGroupsToDelete.Contains(groups))
                            {
                                tempGroupsToDelete.Add(groups);
                                foreach (WeakReference el in groups.Where(e => (Element)e.Target != element))
                                {
                                    foreach (WeakReference inTempGroup in TemporaryGroup.Where(a => (Element)a.Target == (Element)el.Target))
                                    {
                                        found = true;
                                        break;
                                    }
                                    if (!found)
                                    {
                                        AddToTemporaryGroup((Element)el.Target);
                                    }
                                }
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the element from wherever it lives. A scene element also leaves the selection,
        /// the temporary group and every saved group, while a clipboard element leaves only the
        /// clipboard. The element is disposed in every case.
        /// </summary>
        internal void DeleteElement(Element elementControl)
        {
            bool isAvailableElement = false;
            if (AvailableElements.Contains(elementControl))
            {
                isAvailableElement = true;
                AvailableElements.Remove(elementControl);
                // Compares with the stored selection rather than the view-filtered property, so
                // the selection is cleared even when the active view hides it.
                if (GetSelectedElement() == elementControl)
                {
                    SelectedElement = null;
                }
                for (int i = 0; i < TemporaryGroup.Count; i++)
                {
                    if ((Element)TemporaryGroup[i].Target == elementControl)
                    {
                        TemporaryGroup.RemoveAt(i);
                        break;
                    }
                }
                foreach (List<WeakReference> groups in Groups)
                {
                    for (int i = 0; i < groups.Count; i++)
                    {
                        if ((Element)groups[i].Target == elementControl)
                        {
                            groups.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            else if (ClipBoardElements.Contains(elementControl))
            {
                ClipBoardElements.Remove(elementControl);
            }
            elementControl.Dispose();
            elementControl = null;

            // The notification is raised only when the canvas collection changed.
            if (isAvailableElement)
            {
                RaisePropertyChanged("AvailableElements");
            }
        }

        internal void ExecuteNewScene(object param)
        {
            // Nothing is reset if the user declines to discard unsaved changes.
            if (IsOkToLoadNewScene())
            {
                ExecuteNewScene();
            }

        }

        /// <summary>
        /// Resets the scene without asking. The order is: delete all elements, reset this object
        /// and every settings object, recreate the two embedded PiP elements, reset the views and
        /// counters, then clear dirty flags and undo history, so the fresh scene starts clean.
        /// </summary>
        internal void ExecuteNewScene()
        {
            while (AvailableElements.Count > 0)
            {
                // Each pass marks every remaining element with SupressIHasChanged before deleting
                // the first one. The loop relies on each delete removing that element from
                // AvailableElements.
                AvailableElements.ToList().ForEach(e => { e.SupressIHasChanged = true; });
                AvailableElements[0].DeleteElement.Execute(true);
            }
            Reset();
            ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Reset();
            ((CanSettings)Application.Current.Resources["CanSettings"]).Reset();
            ((CanSettings)Application.Current.Resources["CanSettings2"]).Reset();
            ((ObdSettings)Application.Current.Resources["ObdSettings"]).Reset();
            ((LapTimingProperties)Application.Current.Resources["LapTimingProperties"]).Reset();
            ((MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"]).Reset();
            ((PerformanceTestSetup)Application.Current.Resources["PerformanceTestSettings"]).Reset();
            ((SavedLibrary)Application.Current.Resources["Library"]).PictureInPicture.NewElement.Execute((int)PictureInPictureType.MasterEmbedded);
            ((SavedLibrary)Application.Current.Resources["Library"]).PictureInPicture.NewElement.Execute((int)PictureInPictureType.SlaveEmbedded);
            ((PictureInPictureProperties)Application.Current.Resources["PictureInPictureProperties"]).Reset();
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).Reset();
            // Per-type counters go back to zero for the new scene.
            BarElement.Count = 0;
            GaugeElement.Count = 0;
            GraphElement.Count = 0;
            GBallElement.Count = 0;
            ImageElement.Count = 0;
            RangeElement.Count = 0;
            RangeElement.CarouselCount = 0;
            ShapeElement.Count = 0;
            TextElement.Count = 0;
            TrackElement.Count = 0;
            // Cleared after all the additions and resets above, so they do not leave the new scene
            // marked as changed.
            ClearHasChanged();
            RaisePropertyChanged("Camera1");
            RaisePropertyChanged("Camera2");
            // The history is emptied and then the reset state is saved, so undo starts from the
            // new scene.
            Undo.Reset();
            Undo.SaveSettings();
        }

        /// <summary>
        /// Elements in the temporary group, and calls for a temporary group, get the default brush.
        /// An element in a saved group gets the palette colour for that group's index, wrapped to
        /// the palette size. For example, index 10 with eight colours gives 2, which is Purple.
        /// </summary>
        internal Media.Brush GetGroupColour(Element element, bool isTemporaryGroup)
        {
            Media.Brush groupColour = (System.Windows.Media.SolidColorBrush)Application.Current.Resources["ImagesMainColourBrush"];
            if (!isTemporaryGroup)
            {
                bool elementInGroup = false;
                foreach (WeakReference elm in TemporaryGroup.Where(i => (Element)i.Target == element))
                {
                    elementInGroup = true;
                    break;
                }
                if (!elementInGroup)
                {
                    for (int i = 0; i < Groups.Count; i++)
                    {
                        foreach (WeakReference elm in Groups[i].Where(e => (Element)e.Target == element))
                        {
                            elementInGroup = true;
                            // The loop index is reduced here, but the loops exit immediately
                            // afterwards, so the scan does not continue with a changed index.
                            while (i >= GroupColours.Count)
                            {
                                i -= GroupColours.Count;
                            }
                            groupColour = GroupColours[i];
                            break;
                        }
                        if (elementInGroup)
                        {
                            break;
                        }
                    }
                }
            }
            return groupColour;
        }

        internal bool IsOkToLoadNewScene()
        {
            bool returnValue = true;
            if (HasChanged)
            {
                // The confirmation is shown through the main window's dispatcher so it can be
                // called from other threads. Any answer other than OK cancels the load.
                Application.Current.MainWindow.Dispatcher.Invoke(() =>
                {
                    if (ThemedMessageBox.Show(Application.Current.MainWindow, Resources.SceneHasChangedContinueWithoutSaving, Resources.SceneNotSaved, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    {
                        returnValue = false;
                    }
                });
            }
            return returnValue;
        }

        /// <summary>
        /// Moving to the back inserts at position 2, so the two camera positions stay at 0 and 1.
        /// Otherwise the element moves back one place. For example, [C1, C2, A, X, B] with X moved
        /// back one becomes [C1, C2, X, A, B].
        /// </summary>
        internal void MoveElementDownZOrder(Element element, bool movetoBack = true)
        {
            int index = availableElements.IndexOf(element);
            availableElements.Remove(element);

            if (movetoBack)
            {
                availableElements.Insert(2, element);
                index = 2;
            }
            else
            {
                availableElements.Insert(--index, element);
            }

            // The adorners of elements after the computed index are removed and added again, so
            // their dynamic layer adorners stack in the new order.
            for (int i = index + 1; i < availableElements.Count; i++)
            {
                availableElements[i].RemoveDynamicLayerAdorner();
                availableElements[i].AddDynamicLayerAdorner();
            }
            RaisePropertyChanged("AvailableElements");
        }

        /// <summary>
        /// Moving to the front appends the element. Otherwise it moves up one place. For example,
        /// [C1, C2, A, X, B] with X moved up one becomes [C1, C2, A, B, X], and the re-adorning
        /// starts at X's new index.
        /// </summary>
        internal void MoveElementUpZOrder(Element element, bool movetoFront = true)
        {
            int index = availableElements.IndexOf(element);
            availableElements.Remove(element);
            if (movetoFront)
            {
                availableElements.Add(element);
                index = availableElements.Count - 1;
            }
            else
            {
                availableElements.Insert(++index, element);
            }

            for (int i = index; i < availableElements.Count; i++)
            {
                availableElements[i].RemoveDynamicLayerAdorner();
                availableElements[i].AddDynamicLayerAdorner();
            }

            RaisePropertyChanged("AvailableElements");
        }

        /// <summary>
        /// Pastes each clipboard element at its stored offset plus the given location. For example,
        /// offsets (60,0) and (0,30) pasted at (500,400) land at (560,400) and (500,430). With more
        /// than one element, a new saved group is added first and collects each pasted element.
        /// </summary>
        internal void PasteElement(Point newLocation)
        {
            List<WeakReference> Group = null;
            if (ClipBoardElements.Count > 1)
            {
                Groups.Add(new List<WeakReference>(ClipBoardElements.Count));
                Group = Groups[Groups.Count - 1];
            }

            foreach (Element element in ClipBoardElements)
            {
                // The count before each addition shows whether an element was really added, so
                // unsupported types do not put an unrelated element into the group.
                int element_count = AvailableElements.Count;
                switch (element.ElementType)
                {
                    case ElementType.Bar:
                        AddNewElement(element.ElementType, false);
                        ((BarElement)AvailableElements[AvailableElements.Count - 1]).Initialise(new Point(element.Location.X + newLocation.X, element.Location.Y + newLocation.Y), (BarElement)element, false);
                        break;
                    case ElementType.Gauge:
                        AddNewElement(element.ElementType, null);
                        ((GaugeElement)AvailableElements[AvailableElements.Count - 1]).Initialise(new Point(element.Location.X + newLocation.X, element.Location.Y + newLocation.Y), (GaugeElement)element);
                        break;
                    case ElementType.GBall:
                        AddNewElement(element.ElementType, null);
                        ((GBallElement)AvailableElements[AvailableElements.Count - 1]).Initialise(new Point(element.Location.X + newLocation.X, element.Location.Y + newLocation.Y), (GBallElement)element);
                        break;
                    case ElementType.Graph:
                        AddNewElement(element.ElementType, null);
                        ((GraphElement)AvailableElements[AvailableElements.Count - 1]).Initialise(new Point(element.Location.X + newLocation.X, element.Location.Y + newLocation.Y), (GraphElement)element);
                        break;
                    case ElementType.Image:
                        AddNewElement(element.ElementType, element.BackgroundImage);
                        ((ImageElement)AvailableElements[AvailableElements.Count - 1]).Initialise(new Point(element.Location.X + newLocation.X, element.Location.Y + newLocation.Y), (ImageElement)element);
                        break;
                    case ElementType.Range:
                    case ElementType.Carousel:
                        AddNewElement(element.ElementType, (element.ElementType == ElementType.Carousel) ? ((RangeElement)element).CarouselBackgroundImage : null);
                        ((RangeElement)AvailableElements[AvailableElements.Count - 1]).Initialise(new Point(element.Location.X + newLocation.X, element.Location.Y + newLocation.Y), (RangeElement)element);
                        break;
                    case ElementType.Shape:
                        AddNewElement(element.ElementType, null);
                        ((ShapeElement)AvailableElements[AvailableElements.Count - 1]).Initialise(new Point(element.Location.X + newLocation.X, element.Location.Y + newLocation.Y), (ShapeElement)element);
                        break;
                    case ElementType.Text:
                        AddNewElement(element.ElementType, null);
                        ((TextElement)AvailableElements[AvailableElements.Count - 1]).Initialise(new Point(element.Location.X + newLocation.X, element.Location.Y + newLocation.Y), (TextElement)element, true);
                        break;
                    case ElementType.ColourBlock:
                        AddNewElement(element.ElementType, null);
                        ((ColourBlockElement)AvailableElements[AvailableElements.Count - 1]).Initialise(new Point(element.Location.X + newLocation.X, element.Location.Y + newLocation.Y), (ColourBlockElement)element);
                        break;
                }
                // Only the element created by this iteration is the last item, because
                // AddNewElement completes synchronously on the dispatcher.
                if (Group != null && AvailableElements.Count > element_count)
                {
                    Group.Add(new WeakReference(AvailableElements[AvailableElements.Count - 1]));
                }
            }
        }

        /// <summary>
        /// Clears the name and all grouping state, and executes the reset zoom command directly
        /// without checking its CanExecute.
        /// </summary>
        internal void Reset()
        {
            SceneName = string.Empty;
            Groups.Clear();
            TemporaryGroup.Clear();
            ResetZoom.Execute(null);
            // HD1 starts on the second CAN settings object and every other product on the
            // first.
            this.SelectedCanSettings = UserSettings.SelectedProduct == ProductType.HD1 ? this.CanSettings2 : this.CanSettings;
        }

        /// <summary>
        /// Adds the elements between BeginInit and EndInit on SceneDesigner, on the UI thread, so
        /// SceneDesigner must already be set.
        /// </summary>
        internal void SetAvailableElements(List<Element> sceneElements, bool isScene)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SceneDesigner.BeginInit();
                    foreach (Element element in sceneElements)
                    {
                        AvailableElements.Add(element);
                    }
                    SceneDesigner.EndInit();
                }));

        }

        /// <summary>
        /// Enabled when the element is not a Track or PiP, the temporary group holds more than one
        /// element of other types, and the element itself is in the temporary group. For example,
        /// temporary group {A, B, Track} counts 2, so A or B qualifies.
        /// </summary>
        private bool CanAddToGroup(object param)
        {
            bool canAdd = false;
            Element element = param as Element;
            if (element != null && element.ElementType != ElementType.Track && element.ElementType != ElementType.PiP)
            {
                if (TemporaryGroup.Count(t =>
                {
                    Element e = t.Target as Element;
                    return e != null && e.ElementType != ElementType.Track && e.ElementType != ElementType.PiP;
                }) > 1)
                {
                    for (int i = 0; i < TemporaryGroup.Count; i++)
                    {
                        if ((Element)TemporaryGroup[i].Target == element)
                        {
                            canAdd = true;
                            break;
                        }
                    }
                }
            }
            return canAdd;
        }

        private bool CanExecuteNewScene(object param) => this.ViewProperties != null && !this.ViewProperties.Busy.IsBusy;

        private bool CanLaunchMindTouch(object param)
        {
            return true;
        }

        private bool CanRedoChange(object param)
        {
            return Undo.CanRedo;
        }

        /// <summary>
        /// True when any saved group contains the element. A null or non-element parameter gives
        /// false.
        /// </summary>
        private bool CanRemoveFromGroup(object param)
        {
            bool canRemove = false;
            Element element = param as Element;
            if (element != null)
            {
                foreach (List<WeakReference> groups in Groups)
                {
                    for (int i = 0; i < groups.Count; i++)
                    {
                        if ((Element)groups[i].Target == element)
                        {
                            canRemove = true;
                            break;
                        }
                    }
                }
            }
            return canRemove;
        }

        /// <summary>
        /// Resetting is pointless when the zoom is already FitToScreen.
        /// </summary>
        private bool CanResetZoom(object param)
        {
            return CanZoom && ZoomLevel != ZoomLevelType.FitToScreen;
        }

        private bool CanUndoChange(object param)
        {
            return Undo.CanUndo;
        }

        /// <summary>
        /// Zoom commands apply only in the views that show the canvas.
        /// </summary>
        private bool CanZoom => ViewProperties.ActiveView == ViewType.Scene || ViewProperties.ActiveView == ViewType.LapTiming || ViewProperties.ActiveView == ViewType.PictureInPicture;

        /// <summary>
        /// The fit scale is used when ZoomLevel's numeric value is 0. For example, a fit scale of
        /// 85 makes the effective zoom 85.
        /// </summary>
        private int EffectiveZoomPercent => (int)ZoomLevel != 0 ? (int)ZoomLevel : ZoomToFitScale;

        /// <summary>
        /// The upper limit is 1000 percent, or the fit scale if that is larger. A fit scale of 1200
        /// allows zooming in up to 1200.
        /// </summary>
        private bool CanZoomIn(object param)
        {
            return CanZoom && this.EffectiveZoomPercent < Math.Max(1000, ZoomToFitScale);
        }

        /// <summary>
        /// The lower limit is 100 percent, or the fit scale if that is smaller. A fit scale of 60
        /// allows zooming out to 60, and a fit scale of 150 stops at 100.
        /// </summary>
        private bool CanZoomOut(object param)
        {
            return CanZoom && this.EffectiveZoomPercent > Math.Min(100, zoomToFitScale);
        }

        /// <summary>
        /// Finds the saved group that contains the element and opens the add-to-library view with
        /// that group's references. Without a group, nothing happens.
        /// </summary>
        private void ExecuteAddGroupToLibrary(object param)
        {
            Element element = param as Element;
            if (element != null)
            {
                List<WeakReference> group = null;
                foreach (List<WeakReference> groups in Groups)
                {
                    foreach (WeakReference g in groups.Where(i => (Element)i.Target == element))
                    {
                        group = groups;
                        break;
                    }
                }

                if (group != null)
                {
                    ((AddToLibraryViewModel)Application.Current.Resources["AddToLibraryViewModel"]).Show(Resources.AddToLibrary, null, group, false);
                }
            }
        }

        private void ExecuteAddToGroup(object param)
        {
            // Iterates over a copy because AddToTemporaryGroup adds to TemporaryGroup inside the
            // loop, and changing a list while it is being enumerated throws.
            List<WeakReference> removeExisting = new List<WeakReference>(TemporaryGroup);
            foreach (WeakReference item in removeExisting)
            {
                Element element = item.Target as Element;                
                // && binds tighter than ||, so the test reads as a dead reference, or an element
                // that is neither Track nor PiP.
                if (element == null || element.ElementType != ElementType.Track && element.ElementType != ElementType.PiP)
                {
                    List<WeakReference> existingGroup = null;
                    foreach (List<WeakReference> groups in Groups)
                    {
                        foreach (WeakReference match in groups.Where(i => (Element)i.Target == (Element)item.Target))
                        {
                            existingGroup = groups;
                            break;
                        }
                        if (existingGroup != null)
                        {
                            break;
                        }
                    }

                    // A member that is already in a saved group brings that group's other members
                    // into the temporary group, and the old group is removed. For example, saved
                    // {A, B} with temporary {B, C} becomes one new group {B, C, A}.
                    if (existingGroup != null)
                    {
                        bool isAdded = false;
                        foreach (WeakReference el in existingGroup.Where(i => !((Element)i.Target == (Element)item.Target)))
                        {
                            Element e = el.Target as Element;
                            if (e == null || e.ElementType != ElementType.Track && e.ElementType != ElementType.PiP)
                            {
                                foreach (WeakReference temp in TemporaryGroup.Where(a => (Element)a.Target == (Element)el.Target))
                                {
                                    isAdded = true;
                                    break;
                                }
                                if (!isAdded)
                                {
                                    AddToTemporaryGroup((Element)el.Target);
                                }
                            }
                        }
                        Groups.Remove(existingGroup);
                    } 
                }
            }

            // Track and PiP elements never enter a saved group. References whose targets are gone
            // are kept as they are.
            List<WeakReference> newGroup = new List<WeakReference>(TemporaryGroup.Where(a =>
            {
                Element e = a.Target as Element;
                return e == null || e.ElementType != ElementType.Track && e.ElementType != ElementType.PiP;
            }));
            Groups.Add(newGroup);
            // The temporary selection is emptied and the elements are refreshed, then the new
            // group is highlighted and the state is saved for undo.
            TemporaryGroup.Clear();
            CheckForTemporaryGroup(null, null);
            CheckForGroup(Groups[Groups.Count - 1]);
            Undo.SaveSettings();
        }

        private void ExecuteImportScene(object param)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = string.Format(Resources.SceneFileFilter, VVBHD.SceneFileExtension(UserSettings.SelectedProduct))

            };
            // ShowDialog returns a nullable bool, and Value is true only when the user picks a
            // file.
            if (openFileDialog.ShowDialog().Value)
            {
                VVBHD.LoadScene(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Builds a help topic pair and executes the help launch command with "mtId,wikiId". A
        /// selected element decides the topic. Without one, the active view decides it, and param
        /// may refine the choice. An empty mtId skips the launch.
        /// </summary>
        private void ExecuteLaunchMindTouch(object param)
        {
            string mtId = "VVBSetupOverview";

            // Applies only when param is a help request whose ContentId names the upgrade page; in
            // that case mtId switches to "VBOXVideoHelp".
            void CheckForUpgradeUnitMessage()
            {
                if (param is VBoxVideo.Shared.Messages.ShowHelpRequestMessage message && string.Equals(message.ContentId, WillThisWorkWithMyUnit.UnpgradeUnitPage))
                {
                    MessageBox.Show("Need a link to the upgrade page");
                    mtId = "VBOXVideoHelp";
                }
            }
            // Default pair, used when neither the element type nor the view matches a case below.
            string wikiId = "11336";
            if (SelectedElement != null)
            {
                switch (SelectedElement.ElementType)
                {
                    case ElementType.Bar:
                        mtId = "VVBSetupBar";
                        wikiId = "11339";
                        break;
                    case ElementType.Gauge:
                        mtId = "VVBSetupGauge";
                        wikiId = "11341";
                        break;
                    case ElementType.GBall:
                        mtId = "VVBSetupGBall";
                        wikiId = "11340";
                        break;
                    case ElementType.Graph:
                        MessageBox.Show("Need content ID for Graph element");
                        mtId = "VVBSetupGraph";
                        wikiId = "";
                        break;
                    case ElementType.Image:
                        mtId = "VVBSetupImage";
                        wikiId = "11345";
                        break;
                    case ElementType.PiP:
                        mtId = "VVBSetupPiP";
                        wikiId = "11347";
                        break;
                    case ElementType.Range:
                        mtId = "VVBSetupRange";
                        wikiId = "11348";
                        break;
                    case ElementType.Carousel:
                        mtId = "VVBSetupCarousel";
                        wikiId = "";
                        break;
                    case ElementType.Shape:
                        mtId = "VVBSetupShape";
                        wikiId = "11349";
                        break;
                    case ElementType.Text:
                        mtId = "VVBSetupText";
                        wikiId = "11350";
                        break;
                    case ElementType.Track:
                        mtId = "VVBSetupTiming";
                        wikiId = "11377";
                        break;
                    case ElementType.HeartRate:
                        mtId = "VVBSetupHeartRate";
                        wikiId = "11343";
                        break;
                    case ElementType.ColourBlock:
                        mtId = "VVBSetupHeatblock";
                        wikiId = "11344";
                        break;
                }
            }
            else
            {
                switch (this.ViewProperties.ActiveView)
                {
                    case ViewType.CAN:
                        mtId = "VVBSetupCAN";
                        wikiId = "11352";
                        // A string parameter from the CAN view picks a gateway help topic, or
                        // opens a web page and clears mtId so no help topic is launched as well.
                        if (param is string st)
                        {
                            switch (st)
                            {
                                case "CanGatewayHelp":
                                    mtId = "CANGateway";
                                    break;
                                case "CanGatewayProductPage":
                                    mtId = "";
                                    OpenUri("https://www.product-maker.example/index.php/en/products/accessories/can-gateway");
                                    break;
                                case "MiniInputModuleConfiguration":
                                    mtId = "";
                                    OpenUri("https://support.product-maker.example/modules/mini-input-module/user-manual/connecting-to-video-logger");
                                    break;
                            }
                        }
                        else
                        {
                            CheckForUpgradeUnitMessage();
                        }
                        break;
                    case ViewType.General:
                        mtId = "VVBSetupGeneral";
                        wikiId = "11356";
                        CheckForUpgradeUnitMessage();
                        break;
                    case ViewType.LapTiming:
                        mtId = "VBOXVideoLapTiming";
                        wikiId = "11377";
                        break;
                    case ViewType.MathsChannels:
                        mtId = "VVBSetupMaths";
                        wikiId = "11353";
                        break;
                    case ViewType.PerformanceTests:
                        mtId = "VVBSetupPerformance";
                        wikiId = "11354";
                        break;
                    case ViewType.PictureInPicture:
                        mtId = "VBOXVideoPIP";
                        wikiId = "11347";
                        break;
                    case ViewType.OBD:
                        mtId = "VVBSetupOBD";
                        wikiId = "11355";
                        break;
                    default:
                        CheckForUpgradeUnitMessage();
                        break;
                }
            }

            if (!string.IsNullOrEmpty(mtId))
            {
                Racelogic.Core.MindTouch.MindTouchHelper.MindTouchLaunchCommand.Execute($"{mtId},{wikiId}");
            }
        }

        /// <summary>
        /// Accepts only well-formed absolute http or https addresses. A file or relative address
        /// returns false.
        /// </summary>
        static bool IsValidUri(string uri)
        {
            if (!Uri.IsWellFormedUriString(uri, UriKind.Absolute))
                return false;
            if (!Uri.TryCreate(uri, UriKind.Absolute, out Uri tmp))
                return false;
            return tmp.Scheme == Uri.UriSchemeHttp || tmp.Scheme == Uri.UriSchemeHttps;
        }

        /// <summary>
        /// UseShellExecute lets the operating system open the address with its default handler. An
        /// invalid address returns false without starting a process.
        /// </summary>
        static bool OpenUri(string uri)
        {
            if (!IsValidUri(uri))
                return false;

            System.Diagnostics.Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
            return true;
        }

        /// <summary>
        /// Removes the whole saved group that contains the element, not just the element, and stops
        /// at the first match. The refresh and undo save run even when nothing was removed.
        /// </summary>
        private void ExecuteRemoveFromGroup(object param)
        {
            Element element = param as Element;
            if (element != null)
            {
                for (int i = 0; i < Groups.Count; i++)
                {
                    bool beenFound = false;
                    for (int j = 0; j < Groups[i].Count; j++)
                    {
                        if ((Element)Groups[i][j].Target == element)
                        {
                            Groups.RemoveAt(i);
                            beenFound = true;
                            break;
                        }
                    }
                    if (beenFound)
                    {
                        break;
                    }
                }
            }
            CheckForTemporaryGroup(null, null);
            Undo.SaveSettings();
        }

        private void ExecuteRedoChange(object param)
        {
            Undo.RedoChange();
        }

        /// <summary>
        /// Clears the stored mouse anchor and returns to FitToScreen, which also disables this
        /// command through CanResetZoom.
        /// </summary>
        private void ExecuteResetZoom(object param)
        {
            LastMousePositionOnTarget = null;
            ZoomLevel = ZoomLevelType.FitToScreen;
        }

        private void ExecuteUndoChange(object param)
        {
            Undo.UndoChange();
        }

        /// <summary>
        /// The step is delegated to ViewProperties.Zoom with the same keys as keyboard zooming,
        /// after the stored mouse position is cleared.
        /// </summary>
        private void ExecuteZoomIn(object param)
        {           
            LastMousePositionOnTarget = null;
            ViewProperties.Zoom(Key.Add);
        }


        private void ExecuteZoomOut(object param)
        {
            LastMousePositionOnTarget = null;
            ViewProperties.Zoom(Key.Subtract);
        }

        /// <summary>
        /// Passes the IncludeDriverInfoFromCan value from the logging settings that raised the
        /// event to bus 1's CAN settings.
        /// </summary>
        private void LoggingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, "IncludeDriverInfoFromCan"))
            {
                ((CanSettings)Application.Current.Resources["CanSettings"]).HandleDriverInfoFromCan(((LoggingSettings)sender).IncludeDriverInfoFromCan);
            }
        }

        /// <summary>
        /// Replies with every element on either CAN bus whose parameter equals the given signal, so
        /// the sender can decide what to do with them.
        /// </summary>
        public void Receive(RequestElementsDependantOnSignalMessage message)
        {
            List<object> elementsRequiringAction = new List<object>();
            foreach (Element element in AvailableElements.Where(e => e.Parameter.ParameterSource == ParameterSourceType.Can || e.Parameter.ParameterSource == ParameterSourceType.CanBus2))
            {
                if (element.Parameter.Parameter is CanSignal)
                {
                    if (message.Signal.Equals(element.Parameter.Parameter))
                    {
                        elementsRequiringAction.Add(element);
                    }
                }               
            }
            message.Reply(elementsRequiringAction);
        }

        /// <summary>
        /// Only elements still on the canvas are updated. IsInitialising is true during the
        /// assignment, so element logic that checks the flag treats the swap as initialisation.
        /// </summary>
        public void Receive(CanSignalReplacedMessage message)
        {
            foreach (Element element in ((List<object>)message.ElementsToBeUpdated).Where(e => e is Element && AvailableElements.Contains(e) == true))
            {
                ((Element)element).IsInitialising = true;
                ((Element)element).Parameter.Parameter = message.NewSignal;
                ((Element)element).IsInitialising = false;
            }
        }
        /// <summary>
        /// The message itself is passed as the parameter so the upgrade-page check can read its
        /// ContentId.
        /// </summary>
        public void Receive(ShowHelpRequestMessage message)
        {
            ExecuteLaunchMindTouch(message);
        }

        public void Receive(EnableCanFdRequestMessage message)
        {
            // Only HD1 asks. Setting IsFdEnabled on the selected bus fires
            // SelectedCanSettings_PropertyChanged, which re-sends the supported ID formats.
            if (UserSettings.SelectedProduct == ProductType.HD1 && ThemedMessageBox.Show($"{Resources.CanFdSignalsOnlyAvailableWhenCanFdEnabled}" + Environment.NewLine + $"{Resources.DoYouWantToEnableCanFdOnThisBus}", Resources.Information, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                this.SelectedCanSettings.IsFdEnabled = true;
            }
        }

        public void Receive(RequestSupportedIdFormatMessage message)
        {
            // Replies with the bus record and format list for the selected bus. It requires
            // SelectedCanSettings to be set and of the application's CanSettings type.
            message.Reply((this.GetBusId(UserSettings.SelectedProduct, ((CanSettings)this.SelectedCanSettings).BusName)
                , this.GetSupportedIdFormats(UserSettings.SelectedProduct, this.SelectedCanSettings.IsFdEnabled)));
        }

        /// <summary>
        /// CAN elements on bus 1 are relinked to the selectable signal with the same source and
        /// name, and keep their old signal if there is no match.
        /// </summary>
        public void ActOnMessage(object recipient, CanSettings cs)
        {
            foreach (Element element in this.AvailableElements.Where(e => e.Parameter.ParameterSource == ParameterSourceType.Can))
            {
                if (element.Parameter.Parameter is not null && string.Equals(cs.BusName, "CAN Bus 1"))
                {
                    foreach (CanSignal source in cs.SelectableSignals)
                    {
                        // Matches are case-sensitive on both the signal source and the underlying
                        // signal name, and the first match replaces the element's parameter.
                        if (string.Equals(((CanSignal)element.Parameter.Parameter).SignalSource, source.SignalSource)
                            && string.Equals(((Racelogic.DataSource.CanSignal)((CanSignal)element.Parameter.Parameter).Signal).Name, ((Racelogic.DataSource.CanSignal)source.Signal).Name))
                        {

                            element.Parameter.Parameter = source;
                            break;
                        }
                    }
                }
            }
        }

        public void Receive(LapTimingPropertyChangedMessage message)
        {
            // Using the split as a second start line changes which lap-timing values elements can
            // show, so the sources are rebuilt.
            if (string.Equals("UseSplitAsSecondStartLine", message.PropertyName))
            {
                GetAvailableParameterSources();
            }
        }

        private void UpdateShowElementExtraParameters()
        {
            // True only for HD1 with the configuration function registered. The flag is
            // recalculated only when this method runs.
            ShowElementExtraParameters = UserSettings.SelectedProduct == ProductType.HD1 &&
                                         RegisteredFunctions.IsRegistered(RegisteredFunction.VboxVideoConfiguration);
            RaisePropertyChanged(nameof(ShowElementExtraParameters));
        }

        public void Receive(ProductChangeRequestMessage message)
        {
            // An unchanged scene goes straight to product selection. A changed one continues only
            // if the user accepts losing the changes.
            if (this.HasChanged)
            {
                if (!this.IsOkToLoadNewScene())
                {
                    return;
                }
            }
   
            // The main window is hidden while the product selection dialog runs modally, and is
            // shown again afterwards. No scene reset happens here.
            Application.Current.MainWindow.Visibility = Visibility.Hidden;
            new ProductSelectionWindow().ShowDialog();
            Application.Current.MainWindow.Visibility = Visibility.Visible;  
        }

        public void Receive(ProductTypeChangedMessage message)
        {
            // Clears the scene without asking; ExecuteNewScene resets SelectedCanSettings for the
            // new product through Reset.
            this.ExecuteNewScene();
        }

        public void Receive(CanBusChangedMessage message)
        {
            // Selects the bus named by the message; the setter handles listener hand-over and the
            // ID-format update.
            this.SelectedCanSettings = message.CanBus;
        }
        
    }
}
