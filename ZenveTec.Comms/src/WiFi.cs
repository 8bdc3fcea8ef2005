/*
 * Connects a Windows PC to a camera unit's WiFi access point and shows the unit's RTSP video. A
 * periodic scan lists nearby networks whose SSIDs fit the current product type, and the scan stops
 * once one of them is connected. Connecting writes a WLAN profile whose key is derived from the
 * SSID, and disconnecting restarts the scan. Once connected, playback goes through LibVLC after a
 * TCP probe of the RTSP port, with a bounded number of replays on player errors. Snapshots come
 * from the running player, or from a single ffmpeg frame grab that connects and disconnects around
 * itself when needed. UI state is held in properties whose setters raise PropertyChanged and
 * refresh the CanExecute state of the RelayCommands.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Hd1WifiCore;
using LibVLCSharp.Shared;
using ManagedNativeWifi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ZenveTec.Comms.Properties;
using ZenveTec.Settings;
using Application = System.Windows.Application;
using System.Runtime.InteropServices;

namespace ZenveTec.Comms
{

    /// <summary>
    /// The constructor registers the object with the weak reference messenger, so
    /// ProductTypeChangedMessage reaches Receive, which changes which SSIDs count as targets.
    /// </summary>
    public class WiFi : INotifyPropertyChanged, IDisposable, IRecipient<ProductTypeChangedMessage>
    {
        /// <summary>
        /// Pause after a stream start or quick snapshot begins, before the first RTSP probe, giving
        /// the new link time to come up.
        /// </summary>
        private const int DhcpSettleDelayMs = 3000;
        /// <summary>
        /// With 20 probes, each limited to 2000 ms, and 1000 ms gaps between them, the wait for the
        /// video server after the initial 3000 ms pause is at most about 20 × 2000 + 19 × 1000 =
        /// 59000 ms; refused connections end each probe much sooner.
        /// </summary>
        private const int MaxConnectivityProbeAttempts = 20;
        /// <summary>
        /// Player errors replay the stream up to this many times per start, so errors one to three
        /// retry and the fourth stops the stream.
        /// </summary>
        private const int MaxPlayRetryAttempts = 3;
        private const int ProbeTimeoutMs = 2000;
        private const int ProbeRetryDelayMs = 1000;
        /// <summary>
        /// Read once, when the type is first used: the environment variable wins when it is set,
        /// otherwise the fixed default is used.
        /// </summary>
        private static readonly string RtspHost = Environment.GetEnvironmentVariable("ZENVETEC_LOGGER_ADDRESS") ?? "192.168.0.1";
        private const string RtspPort = "8554";
        /// <summary>
        /// Used by LibVLC playback and by the ffmpeg frame grab, while the reachability probe uses
        /// host and port separately.
        /// </summary>
        private static readonly string VideoUrl = $"rtsp://{RtspHost}:{RtspPort}/VBoxVideo";

        /// <summary>
        /// Holds the entry from Networks that is known to be connected; each scan replaces it with
        /// the matching new entry, or with null.
        /// </summary>
        private VBoxVideoNetwork? _connectedNetwork = null;
        private VBoxVideoNetwork? _selectedNetwork = null;
        private List<VBoxVideoNetwork> _networks = new List<VBoxVideoNetwork>();
        /// <summary>
        /// Created together by StartScanning and released together by StopScanning.
        /// </summary>
        private PeriodicTimer? _scanTimer;
        private CancellationTokenSource? _scanLoopCts;
        private bool _isScanning = false;
        private bool _isConnecting = false;
        private WiFiStatus _status = WiFiStatus.Ok;
        private string _information = "";
        /// <summary>
        /// Cancels the probe, start and retry delays of the current stream attempt;
        /// VideoStreamStart replaces it on each start.
        /// </summary>
        private CancellationTokenSource? _videoStartCts;
        private MediaPlayer? _mediaPlayer;
        /// <summary>
        /// Reset to zero by StartVideoStreamAsync and raised by each player error.
        /// </summary>
        private int _videoRetryCount = 0;
        private bool _isStreaming = false;
        private BitmapImage? _snapShotImage = null;
        /// <summary>
        /// Created on the first stream start and kept until disposal, so later starts reuse it.
        /// </summary>
        private LibVLC? _libVlc;
        /// <summary>
        /// Dispatcher of the thread that built this object; setters that can run on LibVLC or
        /// thread pool threads send their notifications through it.
        /// </summary>
        private Dispatcher _dispatcher { get; }
        private bool _isTakingSnapShot = false;
        /// <summary>
        /// Holds the enum default until the first ProductTypeChangedMessage arrives.
        /// </summary>
        private ProductType _productType = default;

        /// <summary>
        /// Status of the WiFi connection.
        /// </summary>
        public enum WiFiStatus
        {
            Ok = 0,
            Warning = 1,
            Error = 2,
            Connected = 3,
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public WiFi()
        {
            WeakReferenceMessenger.Default.RegisterAll(this);
            // Each CanExecute predicate reads properties below, and every setter that changes one
            // of those inputs calls NotifyCanExecuteChanged on the commands that depend on it.
            Connect = new RelayCommand(ConnectToNetwork, () => SelectedNetwork != null && !IsConnecting && ConnectedNetwork == null);
            Disconnect = new RelayCommand(DisconnectFromNetwork, () => ConnectedNetwork != null && !IsConnecting);
            StartVideoStream = new RelayCommand(VideoStreamStart, () => ConnectedNetwork != null && !IsStreaming);
            StopVideoStream = new RelayCommand(VideoStreamEnd, () => IsStreaming);
            TakeSnapShot = new RelayCommand(GetSnapshot, () => SelectedNetwork != null && !IsTakingSnapShot);
            ClearSnapShot = new RelayCommand(() => SnapShotImage = null, () => SnapShotImage is not null);
            // Refreshing runs StartScanning, which also restarts a loop that ended after a
            // connection.
            RefreshNetworks = new RelayCommand(StartScanning, () => !IsScanning);
            // Captured on the constructing thread; the commands above only touch it once they run.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~WiFi()
        {
            // Reached only when Dispose was not called, because Dispose suppresses finalization.
            Dispose();
        }

        /// <summary>
        /// Handler for property changed events.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Helper function to raise a property changed event.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        private void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Command to clear the snapshot.
        /// </summary>
        public ICommand ClearSnapShot
        {
            get;
        }

        /// <summary>
        /// Command to connect to the selected network.
        /// </summary>
        public ICommand Connect
        {
            get;
        }

        /// <summary>
        /// The currently connected network, or null if not connected.
        /// </summary>
        public VBoxVideoNetwork? ConnectedNetwork
        {
            get => _connectedNetwork;
            private set
            {
                _connectedNetwork = value;
                // Unlike Information and IsStreaming, this notification is raised on whatever
                // thread runs the setter.
                RaisePropertyChanged();
                ((RelayCommand)StartVideoStream).NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Command to disconnect from the network.
        /// </summary>
        public ICommand Disconnect
        {
            get;
        }

        /// <summary>
        /// Gets information about the current status.
        /// </summary>
        public string Information
        {
            get => _information;
            private set
            {
                _information = value;
                // Invoke blocks until the notification has run on the dispatcher thread, so the
                // scan, connect and video tasks can set this from any thread.
                _dispatcher.Invoke(() => RaisePropertyChanged());
            }
        }

        /// <summary>
        /// Whether the network is currently scanning.
        /// </summary>
        public bool IsScanning
        {
            get => _isScanning;
            private set
            {
                // Only a real change notifies, so the repeated sets from PerformScanAsync do not
                // re-query the refresh command each time.
                if (_isScanning != value)
                {
                    _isScanning = value;
                    RaisePropertyChanged();
                    ((RelayCommand)RefreshNetworks).NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Whether a snap shot is currently being taken.
        /// </summary>
        public bool IsTakingSnapShot
        {
            get => _isTakingSnapShot;
            private set
            {
                // The snapshot command is re-queried on each change, since its predicate reads
                // this flag.
                if (value != _isTakingSnapShot)
                {
                    _isTakingSnapShot = value;
                    RaisePropertyChanged();
                    ((RelayCommand)TakeSnapShot).NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets the media player for displaying the video.
        /// </summary>
        public MediaPlayer? MediaPlayer
        {
            get => _mediaPlayer;
            private set
            {
                // Every assignment notifies, including null, so listeners see the player being
                // replaced or removed.
                _mediaPlayer = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The list of available networks.
        /// </summary>
        public List<VBoxVideoNetwork> Networks
        {
            get => _networks;
            private set
            {
                // Only replacing the list notifies; PerformScanAsync sets Status and IsConnected
                // on the entries after this assignment.
                _networks = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Command to capture a quick snapshot.
        /// </summary>
        public ICommand QuickSnapShot
        {
            get;
        }

        /// <summary>
        /// Command to refresh the list of networks.
        /// </summary>
        public ICommand RefreshNetworks
        {
            get;
        }

        /// <summary>
        /// Gets or sets the currently selected network.
        /// </summary>
        public VBoxVideoNetwork? SelectedNetwork
        {
            get => _selectedNetwork;
            set
            {
                // While a scan runs, null is ignored so the selection survives the list being
                // replaced; PerformScanAsync points the selection at the new entry through the
                // backing field instead.
                if (IsScanning && value == null) return;
                if (value != _selectedNetwork)
                {
                    // Connect and TakeSnapShot are re-queried because both predicates need a
                    // selection.
                    _selectedNetwork = value;
                    RaisePropertyChanged();
                    ((RelayCommand)Connect).NotifyCanExecuteChanged();
                    ((RelayCommand)TakeSnapShot).NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The last captured snap shot image.
        /// </summary>
        public BitmapImage? SnapShotImage
        {
            get => _snapShotImage;
            private set
            {
                if (value != _snapShotImage)
                {
                    _snapShotImage = value;
                    RaisePropertyChanged();
                    // The command refresh is sent to the dispatcher, because
                    // GetVideoStreamSnapShot and GetQuickSnapShot set the image after awaits.
                    _dispatcher.Invoke(() => ((RelayCommand)ClearSnapShot).NotifyCanExecuteChanged());
                }
            }
        }

        /// <summary>
        /// Command to take a snapshot or quick snapshot
        /// </summary>
        public ICommand TakeSnapShot
        {
            get;
        }

        /// <summary>
        /// Command to start the video stream.
        /// </summary>
        public ICommand StartVideoStream
        {
            get;
        }

        /// <summary>
        /// Command to stop the video stream.
        /// </summary>
        public ICommand StopVideoStream
        {
            get;
        }

        /// <summary>
        /// Gets the current status.
        /// </summary>
        public WiFiStatus Status
        {
            get => _status;
            private set
            {
                if (value != _status)
                {
                    _status = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Whether a connection is being established.
        /// </summary>
        private bool IsConnecting
        {
            // Private and without a change notification; it only gates Connect and Disconnect and
            // blocks re-entry into the connect, disconnect and snapshot paths.
            get => _isConnecting;
            set
            {
                if (value != _isConnecting)
                {
                    _isConnecting = value;
                    ((RelayCommand)Connect).NotifyCanExecuteChanged();
                    ((RelayCommand)Disconnect).NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Whether the video is currently being streamed.
        /// </summary>
        public bool IsStreaming
        {
            get => _isStreaming;
            private set
            {
                // Returning early on an unchanged value keeps repeated stops from dispatching
                // again.
                if (value == _isStreaming) return;

                // The field changes at once on the calling thread, which may be LibVLC's event
                // thread when reached from MediaPlayer_Playing.
                _isStreaming = value;
                // The notification and three command refreshes run synchronously on the dispatcher
                // before the setter returns.
                _dispatcher.Invoke(() =>
                {
                    RaisePropertyChanged();
                    ((RelayCommand)StartVideoStream).NotifyCanExecuteChanged();
                    ((RelayCommand)StopVideoStream).NotifyCanExecuteChanged();
                    ((RelayCommand)TakeSnapShot).NotifyCanExecuteChanged();
                });
            }
        }

        #region "Scanning"

        /// <summary>
        /// Starts scanning for networks.
        /// </summary>
        public void StartScanning()
        {
            // The old loop is cancelled first, so at most one loop owns the current timer; the old
            // one ends at its next wait.
            StopScanning();
            _scanLoopCts = new CancellationTokenSource();
            // Ticks every ten seconds; the first scan runs straight away in the loop, not after
            // the first tick.
            _scanTimer = new PeriodicTimer(TimeSpan.FromSeconds(10));
            // Fire and forget: the loop handles its own cancellation, and PerformScanAsync catches
            // scan failures.
            _ = ScanLoopAsync(_scanLoopCts.Token);
        }

        /// <summary>
        /// Stops scanning for networks.
        /// </summary>
        public void StopScanning()
        {
            // Cancelling before disposing wakes a loop waiting on the token; the fields are nulled
            // so a second call, or StartScanning, finds nothing to release.
            _scanLoopCts?.Cancel();
            _scanLoopCts?.Dispose();
            _scanLoopCts = null;
            _scanTimer?.Dispose();
            _scanTimer = null;
        }

        /// <summary>
        /// Loop for scanning for networks.
        /// </summary>
        /// <param name="ct">The token to cancel the loop.</param>
        /// <returns>A task for the loop.</returns>
        private async Task ScanLoopAsync(CancellationToken ct)
        {
            // Takes the timer this loop was started with, so a later StartScanning swapping the
            // field leaves this loop's timer alone.
            var timer = _scanTimer;
            if (timer == null) return;

            // This first scan needs no try, because PerformScanAsync catches its own errors.
            await PerformScanAsync();

            // A scan that finds a connected target ends the loop before the timer is used.
            if (ConnectedNetwork != null) return; // Don't scan, if already connected

            try
            {
                // WaitForNextTickAsync returns false once the timer is disposed and throws when
                // the token is cancelled; both end the loop.
                while (await timer.WaitForNextTickAsync(ct))
                {
                    await PerformScanAsync();
                    // Polling ends once a scan finds a connected target, in step with
                    // ConnectToNetworkAsync, which stops scanning on success.
                    if (ConnectedNetwork != null)
                    {
                        break;
                    }
                }
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Performs a scan for networks.
        /// </summary>
        private async Task PerformScanAsync()
        {
            // IsScanning is set before the first await, so a tick and a refresh cannot run two
            // scans together.
            if (IsScanning) return;

            IsScanning = true;
            Status = WiFiStatus.Ok;
            Information = "";

            try
            {
                // Asks the adapters to rescan, waiting up to 5 seconds, before the results are
                // enumerated.
                await NativeWifi.ScanNetworksAsync(TimeSpan.FromSeconds(5));

                var availableNetworks = NativeWifi.EnumerateAvailableNetworks();

                // Keeps SSIDs that fit the product, folds all entries sharing an SSID into the one
                // with the highest SignalQuality, and sorts the result strongest first; for
                // example, two entries for one SSID with quality 40 and 70 become one item with 70
                // and the interface of that entry.
                Networks = availableNetworks
                    .Where(n => IsTargetNetwork(n.Ssid.ToString(), _productType))
                    .GroupBy(n => n.Ssid.ToString())
                    .Select(g =>
                    {
                        var best = g.OrderByDescending(n => n.SignalQuality).First();
                        // An entry counts as connected only when its profile name equals its SSID,
                        // as BuildProfileXml names profiles, and that SSID is among the connected
                        // SSIDs, which IsCurrentlyConnected queries again for each group.
                        return new VBoxVideoNetwork
                        {
                            Ssid = best.Ssid.ToString(),
                            SignalQuality = best.SignalQuality,
                            Authentication = best.AuthenticationAlgorithm.ToString(),
                            AuthAlgorithm = best.AuthenticationAlgorithm,
                            CipherAlgorithm = best.CipherAlgorithm,
                            InterfaceId = best.InterfaceInfo.Id,
                            BssType = best.BssType,
                            IsConnected = best.ProfileName == best.Ssid.ToString() && IsCurrentlyConnected(best.Ssid.ToString()),
                            ProfileName = best.ProfileName
                        };
                    })
                    .OrderByDescending(n => n.SignalQuality)
                    .ToList();

                if (_selectedNetwork != null)
                {
                    // The old selection is swapped for the new object with the same SSID, or null
                    // if it vanished, by way of the backing field so the setter's scan guard does
                    // not drop the null.
                    _selectedNetwork = _networks.FirstOrDefault(n => n.Ssid == _selectedNetwork.Ssid);
                    RaisePropertyChanged(nameof(SelectedNetwork));
                }

                VBoxVideoNetwork? connectedNetworkTmp = null;
                // Status text is rebuilt from IsConnected; if several entries are connected the
                // last in signal order wins, and with none ConnectedNetwork becomes null, which
                // keeps the scan loop running.
                foreach (var net in _networks)
                {
                    net.Status = net.IsConnected ? Resources.Connected : "";
                    if (net.IsConnected) connectedNetworkTmp = net;
                }
                ConnectedNetwork = connectedNetworkTmp;
            }
            catch
            {
                // Any failure, from scanning or enumeration, is shown as unavailable location
                // services and empties the list.
                Status = WiFiStatus.Error;
                Information = Resources.LocationServicesAreNotAvailable + Environment.NewLine + Environment.NewLine + Resources.LocationServicesInformation;
                Networks = new List<VBoxVideoNetwork>();
            }
            finally
            {
                // Cleared in finally so the next tick or refresh can scan even after an error.
                IsScanning = false;
            }
        }

        /// <summary>
        /// Checks if the specified network is currently connected.
        /// </summary>
        /// <param name="ssid">The network SSID to check.</param>
        /// <returns>True if connected, otherwise false.</returns>
        private bool IsCurrentlyConnected(string ssid)
        {
            try
            {
                var connected = NativeWifi.EnumerateConnectedNetworkSsids();
                return connected.Any(s => s.ToString() == ssid);
            }
            catch
            {
                // Any error while enumerating counts as not connected.
                return false;
            }
        }

        /// <summary>
        /// Command handler to connect to the currently selected network.
        /// </summary>
        private async void ConnectToNetwork()
        {
            // RelayCommand takes a synchronous action, hence async void; ConnectToNetworkAsync
            // catches the errors of the connection work itself.
            await ConnectToNetworkAsync();
        }

        /// <summary>
        /// Connects to the currently selected network.
        /// </summary>
        private async Task ConnectToNetworkAsync()
        {
            // The selection is read once, so changing it while connecting does not change the
            // network being joined.
            var network = SelectedNetwork;
            if (network == null) return;
            if (IsConnecting) return;

            // Disables Connect and Disconnect until the finally block clears it.
            IsConnecting = true;
            Information = string.Format(Resources.ConnectingToSsid, network.Ssid);
            Status = WiFiStatus.Ok;

            try
            {
                var profileXml = BuildProfileXml(network);
                // Only the Open, RSNA_PSK, WPA, WPA_PSK and WPA3_SAE cases get a profile; any
                // other type stops here with an error, before the adapter is touched.
                if (string.IsNullOrEmpty(profileXml))
                {
                    Status = WiFiStatus.Error;
                    Information = string.Format(Resources.UnsupportedAuthorisationType, network.Authentication);
                    return;
                }

                // Stores the profile for all users on the network's interface; the final true lets
                // it overwrite a profile with the same name.
                NativeWifi.SetProfile(network.InterfaceId, ProfileType.AllUser, profileXml, null, true);
                // Waits up to 10 seconds for the connect to complete.
                var connected = await NativeWifi.ConnectNetworkAsync(network.InterfaceId, network.Ssid, BssType.Any, TimeSpan.FromSeconds(10));
                bool success = connected;
                // A failed connect call is followed by polling the interface state for up to 5
                // seconds; with 2500 ms pauses that gives two or three checks, at about 0, 2.5 and
                // perhaps 5 seconds.
                if (!connected)
                {
                    var deadline = DateTime.Now.AddSeconds(5);
                    while (DateTime.Now < deadline)
                    {
                        var iface = NativeWifi.EnumerateInterfaces().FirstOrDefault(i => i.Id == network.InterfaceId);
                        if (iface?.State == InterfaceState.Connected)
                        {
                            success = true;
                            break;
                        }
                        await Task.Delay(2500);
                    }
                }

                if (success)
                {
                    // Clears the flags of the previously connected entry, so only the new entry
                    // shows as connected.
                    if (ConnectedNetwork is not null)
                    {
                        ConnectedNetwork.IsConnected = false;
                        ConnectedNetwork.Status = "";
                    }
                    network.IsConnected = true;
                    network.Status = Resources.Connected;
                    ConnectedNetwork = network;
                    Status = WiFiStatus.Connected;
                    Information = string.Format(Resources.ConnectedToSsid, network.Ssid);

                    // A connected target ends the scan loop; DisconnectFromNetworkAsync restarts
                    // it.
                    StopScanning();
                }
                else
                {
                    Status = WiFiStatus.Error;
                    Information = string.Format(Resources.FailedToConnectToSsid, network.Ssid);
                }
            }
            catch (Exception ex)
            {
                Status = WiFiStatus.Error;
                Information = string.Format(Resources.ConnectionError, ex.Message);
            }
            finally
            {
                // Cleared in every outcome, including the early return for an unsupported type.
                IsConnecting = false;
            }
        }

        /// <summary>
        /// Command handler to disconnect from the network.
        /// </summary>
        private async void DisconnectFromNetwork()
        {
            await DisconnectFromNetworkAsync();
        }

        /// <summary>
        /// Disconnects from the connected network.
        /// </summary>
        private async Task DisconnectFromNetworkAsync()
        {
            var target = ConnectedNetwork;
            if (target == null) return;
            // Nothing happens while a connect is running, which also covers GetQuickSnapShot's
            // connect step.
            if (IsConnecting) return;

            Information = string.Format(Resources.DisconnectingFromSsid, target.Ssid);

            try
            {
                // The pending video start is cancelled and the player torn down before the link
                // goes away.
                _videoStartCts?.Cancel();
                VideoStreamStop();
                // Waits up to 5 seconds for the adapter to report the disconnect.
                var disconnected = await NativeWifi.DisconnectNetworkAsync(target.InterfaceId, TimeSpan.FromSeconds(5));

                // On failure the entry keeps its connected state and scanning stays stopped.
                if (disconnected)
                {
                    target.IsConnected = false;
                    target.Status = "";
                    ConnectedNetwork = null;
                    Information = string.Format(Resources.DisconnectedFromSsid, target.Ssid);
                    Status = WiFiStatus.Ok;

                    // Scanning resumes so the list reflects the now disconnected state.
                    StartScanning();
                }
                else
                {
                    Status = WiFiStatus.Error;
                    Information = string.Format(Resources.FailedToDisconnectFromSsid, target.Ssid);
                }
            }
            catch (Exception ex)
            {
                Status = WiFiStatus.Error;
                Information = string.Format(Resources.DisconnectError, ex.Message);
            }
        }

        /// <summary>
        /// Builds a WiFi profile XML for the specified network based on its authentication type.
        /// </summary>
        /// <param name="network">The network to build a profile for.</param>
        /// <returns>The profile XML string, or empty string if unsupported.</returns>
        private static string BuildProfileXml(VBoxVideoNetwork network)
        {
            string ssid = network.Ssid;
            // The upper-case hex form goes into the SSIDConfig of the RSNA_PSK and WPA3_SAE
            // profiles; for example, the SSID "AB" gives bytes 0x41 0x42 and then "4142".
            string hexSsid = ConvertToHex(ssid).ToUpper();
            // Entries reach here only after IsTargetNetwork, whose int.TryParse on the part after
            // the prefix matches the int.Parse calls in DeriveKey.
            string key = DeriveKey(ssid);

            // The SSID is written into the XML as it is and doubles as the profile name, which is
            // what PerformScanAsync compares ProfileName with.
            return network.AuthAlgorithm switch
            {
                AuthenticationAlgorithm.Open =>
                    "<?xml version=\"1.0\"?>" +
                    "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" +
                    $"<name>{ssid}</name>" +
                    $"<SSIDConfig><SSID><name>{ssid}</name></SSID></SSIDConfig>" +
                    "<connectionType>ESS</connectionType>" +
                    "<MSM><security><authEncryption>" +
                    "<authentication>open</authentication>" +
                    "<encryption>None</encryption>" +
                    "<useOneX>false</useOneX>" +
                    "</authEncryption></security></MSM>" +
                    "</WLANProfile>",

                AuthenticationAlgorithm.RSNA_PSK =>
                    "<?xml version=\"1.0\"?>" +
                    "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" +
                    $"<name>{ssid}</name>" +
                    $"<SSIDConfig><SSID><hex>{hexSsid}</hex><name>{ssid}</name></SSID></SSIDConfig>" +
                    "<connectionType>ESS</connectionType>" +
                    "<connectionMode>auto</connectionMode>" +
                    "<autoSwitch>true</autoSwitch>" +
                    "<MSM><security><authEncryption>" +
                    "<authentication>WPA2PSK</authentication>" +
                    "<encryption>AES</encryption>" +
                    "<useOneX>false</useOneX>" +
                    "</authEncryption>" +
                    "<sharedKey><keyType>passPhrase</keyType><protected>false</protected>" +
                    $"<keyMaterial>{key}</keyMaterial></sharedKey>" +
                    "</security></MSM>" +
                    "</WLANProfile>",

                AuthenticationAlgorithm.WPA or AuthenticationAlgorithm.WPA_PSK =>
                    "<?xml version=\"1.0\"?>" +
                    "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" +
                    $"<name>{ssid}</name>" +
                    $"<SSIDConfig><SSID><name>{ssid}</name></SSID></SSIDConfig>" +
                    "<connectionType>ESS</connectionType>" +
                    "<connectionMode>auto</connectionMode>" +
                    "<autoSwitch>false</autoSwitch>" +
                    "<MSM><security><authEncryption>" +
                    "<authentication>WPAPSK</authentication>" +
                    "<encryption>TKIP</encryption>" +
                    "<useOneX>false</useOneX>" +
                    "</authEncryption>" +
                    "<sharedKey><keyType>passPhrase</keyType><protected>false</protected>" +
                    $"<keyMaterial>{key}</keyMaterial></sharedKey>" +
                    "</security></MSM>" +
                    "</WLANProfile>",

                AuthenticationAlgorithm.WPA3_SAE =>
                    "<?xml version=\"1.0\"?>" +
                    "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" +
                    $"<name>{ssid}</name>" +
                    $"<SSIDConfig><SSID><hex>{hexSsid}</hex><name>{ssid}</name></SSID></SSIDConfig>" +
                    "<connectionType>ESS</connectionType>" +
                    "<connectionMode>auto</connectionMode>" +
                    "<MSM><security><authEncryption>" +
                    "<authentication>WPA3SAE</authentication>" +
                    "<encryption>AES</encryption>" +
                    "<useOneX>false</useOneX>" +
                    "</authEncryption>" +
                    "<sharedKey><keyType>passPhrase</keyType><protected>false</protected>" +
                    $"<keyMaterial>{key}</keyMaterial></sharedKey>" +
                    "</security></MSM>" +
                    "</WLANProfile>",

                _ => ""
            };
        }

        /// <summary>
        /// Derives the network password from the SSID.
        /// </summary>
        /// <param name="ssid">The network SSID.</param>
        /// <returns>The password string.</returns>
        private static string DeriveKey(string ssid)
        {
            // An SSID starting HD1-, in any case, hands the number after the four-character prefix
            // to DeviceCore.Execute; any other gets VVH plus the number padded to at least six
            // digits, so an SSID ending in 42 gives VVH000042, while 1234567 stays seven digits.
            if (ssid.StartsWith("HD1-", StringComparison.OrdinalIgnoreCase))
                return DeviceCore.Execute(int.Parse(ssid.Substring(4)));
            else
                return $"VVH{int.Parse(ssid.AsSpan(3)):000000}";
        }

        /// <summary>
        /// Converts a string to its hexadecimal representation.
        /// </summary>
        /// <param name="asciiString">The string to convert.</param>
        /// <returns>The hex string.</returns>
        private static string ConvertToHex(string asciiString)
        {
            // Two lower-case hex digits per UTF-8 byte, so a non-ASCII character gives more than
            // two digits; the caller makes the result upper case.
            StringBuilder hex = new();

            byte[] bytes = Encoding.UTF8.GetBytes(asciiString);

            foreach (byte b in bytes)
            {
                hex.Append($"{b:x2}");
            }

            return hex.ToString();
        }

        #endregion Scanning

        #region "Video streaming"

        /// <summary>
        /// Command handler to start the video stream.
        /// </summary>
        private void VideoStreamStart()
        {
            var network = ConnectedNetwork;
            if (network == null) return;
            // Playback also needs the entry itself flagged as connected.
            if (!ConnectedNetwork.IsConnected) return;

            // Cancelling the previous source stops an earlier start that is still probing or
            // retrying before a new one begins.
            _videoStartCts?.Cancel();
            _videoStartCts?.Dispose();
            _videoStartCts = new CancellationTokenSource();

            // Fire and forget; StartVideoStreamAsync reports its own failures through Status and
            // Information.
            _ = StartVideoStreamAsync(_videoStartCts.Token);
        }

        /// <summary>
        /// Command handler to stop the video stream.
        /// </summary>
        private void VideoStreamEnd()
        {
            var network = ConnectedNetwork;
            if (network == null) return;

            // Cancelling first keeps a start or a retry in progress from making a new player after
            // this stop.
            _videoStartCts?.Cancel();

            VideoStreamStop();
        }

        /// <summary>
        /// Attempts to start video playback to the RTSP URL.
        /// </summary>
        /// <param name="ct">The token to cancel the operation.</param>
        /// <returns>Nothing.</returns>
        private Task AttemptPlayAsync(CancellationToken ct)
        {
            // A cancelled start or retry creates no player.
            ct.ThrowIfCancellationRequested();

            // The old player is unhooked before it is stopped and disposed, so its events cannot
            // trigger another retry; the field is cleared without a notification, and the property
            // assignment below announces the new player once.
            if (_mediaPlayer is not null)
            {
                _mediaPlayer.EncounteredError -= MediaPlayer_EncounteredError;
                _mediaPlayer.Playing -= MediaPlayer_Playing;
                _mediaPlayer.Stop();
                _mediaPlayer.Dispose();
                _mediaPlayer = null;
            }

            // _libVlc is set by StartVideoStreamAsync before the first call here.
            MediaPlayer = new MediaPlayer(_libVlc!);
            _mediaPlayer!.EncounteredError += MediaPlayer_EncounteredError;
            _mediaPlayer.Playing += MediaPlayer_Playing;

            using var media = new Media(_libVlc!, new Uri(VideoUrl));
            // Play's result is discarded: success and failure arrive later through the Playing and
            // EncounteredError events, and the method returns a completed task.
            _ = _mediaPlayer.Play(media);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Checks if an RTSP server is reachable at the expected address.
        /// </summary>
        private async static Task<bool> IsRtspReachableAsync(CancellationToken ct)
        {
            try
            {
                // A TCP connect only shows that something listens on the RTSP port, not that the
                // stream is ready.
                using var client = new TcpClient();
                using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                // The linked source adds a 2000 ms limit on top of the caller's token.
                timeoutCts.CancelAfter(ProbeTimeoutMs);

                await client.ConnectAsync(RtspHost, int.Parse(RtspPort), timeoutCts.Token);
                return true;
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                // Only cancellation by the caller propagates; a timeout, a refusal or any other
                // error gives false.
                throw;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Retry handler for the media player when it encounters an error.
        /// </summary>
        /// <param name="sender">Sender of the event (not used).</param>
        /// <param name="e">Event arguments (not used).</param>
        private async void MediaPlayer_EncounteredError(object? sender, EventArgs e)
        {
            // Counts errors since StartVideoStreamAsync last reset it; once past
            // MaxPlayRetryAttempts the stream is stopped rather than replayed.
            _videoRetryCount++;

            if (_videoRetryCount > MaxPlayRetryAttempts)
            {
                // The player is stopped off its own event thread, which it must not be stopped from.
                await Task.Run(VideoStreamStop);
                return;
            }

            try
            {
                // Retries run under the current start token, so VideoStreamEnd, a disconnect or a
                // new start cancels a retry during its 1500 ms wait.
                if (_videoStartCts != null)
                {
                    await Task.Delay(1500, _videoStartCts.Token);
                    // Makes a fresh player in place of the one that failed.
                    await AttemptPlayAsync(_videoStartCts.Token);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Status = WiFiStatus.Error;
                Information = string.Format(Resources.VideoRetryError, ex.Message);
            }
        }

        /// <summary>
        /// Handles playing events from the media player.
        /// </summary>
        /// <param name="sender">Sender of the event (not used).</param>
        /// <param name="e">Event arguments (not used).</param>
        private void MediaPlayer_Playing(object? sender, EventArgs e)
        {
            // Raised by LibVLC once playback begins; both setters send their notifications through
            // the dispatcher.
            Information = Resources.VideoStreaming;
            IsStreaming = true;
        }

        /// <summary>
        /// Command handler to start the video stream asynchronously.
        /// </summary>
        /// <param name="ct">Cancellation token to cancel the operation.</param>
        /// <returns>Task for the operation.</returns>
        private async Task StartVideoStreamAsync(CancellationToken ct)
        {
            try
            {
                // Cancellation during the wait surfaces as OperationCanceledException and is
                // swallowed below.
                var reachable = await WaitForRtspConnectivityAsync(ct);

                if (!reachable)
                {
                    Information = Resources.CouldNotReachServerTryDisconnectingAndReconnecting;
                    Status = WiFiStatus.Error;
                    return;
                }

                ct.ThrowIfCancellationRequested();

                // The LibVLC core is loaded and the instance created on the thread pool once; the
                // options ask for a 300 ms network cache and RTSP over TCP.
                if (_libVlc == null)
                {
                    await Task.Run(() =>
                    {
                        Core.Initialize();
                        _libVlc = new LibVLC("--network-caching=300", "--rtsp-tcp");
                    }, ct);
                }

                // Each new start gets the full retry budget.
                _videoRetryCount = 0;
                await AttemptPlayAsync(ct);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any other failure, such as a LibVLC initialisation error, ends up in Information
                // and Status.
                Information = string.Format(Resources.VideoError, ex.Message);
                Status = WiFiStatus.Error;
            }
        }

        /// <summary>
        /// Stops the video stream.
        /// </summary>
        private void VideoStreamStop()
        {
            try
            {
                // Errors while stopping or disposing are swallowed, and the finally block clears
                // IsStreaming regardless, so the start command becomes available again.
                if (_mediaPlayer is not null)
                {
                    _mediaPlayer.EncounteredError -= MediaPlayer_EncounteredError;
                    _mediaPlayer.Playing -= MediaPlayer_Playing;
                    _mediaPlayer.Stop();
                    _mediaPlayer.Dispose();
                    // Set through the property, so listeners see the player removed.
                    MediaPlayer = null;
                }
            }
            catch
            {
            }
            finally
            {
                IsStreaming = false;
            }
        }

        /// <summary>
        /// Waits for the network to initialise and then attempts to connect to the video server.
        /// </summary>
        /// <param name="ct">Cancellation token to cancel the operation.</param>
        /// <returns>Task containing whether connectivity is available.</returns>
        private async Task<bool> WaitForRtspConnectivityAsync(CancellationToken ct)
        {
            Information = Resources.WaitingForNetworkToInitialise;
            // This delay honours the token, so cancelling now throws to the caller.
            await Task.Delay(DhcpSettleDelayMs, ct);

            for (int attempt = 1; attempt <= MaxConnectivityProbeAttempts; attempt++)
            {
                ct.ThrowIfCancellationRequested();

                // The progress text gets the attempt number and the total, for example 3 and 20.
                Information = string.Format(Resources.WaitingForVideoConnection, attempt, MaxConnectivityProbeAttempts);

                if (await IsRtspReachableAsync(ct))
                {
                    return true;
                }

                // A refused connection fails at once, so each probe waits before the next.
                if (attempt < MaxConnectivityProbeAttempts)
                {
                    await Task.Delay(ProbeRetryDelayMs, ct);
                }
            }

            // All probes failed; callers show an error or log and give up.
            return false;
        }

        /// <summary>
        /// Gets a snap shot from the network.
        /// </summary>
        /// <returns>An asynchronous task for the snapshot.</returns>
        private async Task GetVideoStreamSnapShot()
        {
            // A unique name in a subfolder of the temp directory keeps snapshots from overwriting
            // each other.
            string tempPath = Path.Combine(Path.GetTempPath(), "VvhWifiManager", $"snap_{Guid.NewGuid():N}.png");
            Directory.CreateDirectory(Path.GetDirectoryName(tempPath)!);
            // GetSnapshot calls this only while IsStreaming is set; width and height of 0 keep the
            // video's own size.
            var success = _mediaPlayer!.TakeSnapshot(0, tempPath, 0, 0);

            if (success)
            {
                // The half-second wait and the check for a non-empty file cover a true result with
                // no file written yet.
                await Task.Delay(500);

                if (File.Exists(tempPath) && new FileInfo(tempPath).Length > 0)
                {
                    var bitmap = new BitmapImage();

                    bitmap.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the temp file can be deleted
                    // right after, and Freeze makes the image usable from other threads.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(tempPath);
                    bitmap.EndInit();
                    bitmap.Freeze();
                    SnapShotImage = bitmap;
                }
                else
                {
                    Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Snapshot: TakeSnapshot succeeded but no file was written");
                }

                // Delete errors are ignored.
                try { File.Delete(tempPath); } catch { }
            }
            else
            {
                Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Snapshot: TakeSnapshot returned false (no frame available)");
            }
        }

        /// <summary>
        /// Command handler to take a snap shot.
        /// </summary>
        private async void GetSnapshot()
        {
            // The network is only checked for presence; the quick path reads the selection again
            // itself.
            var cn = SelectedNetwork;
            if (cn == null) return;
            if (IsConnecting) return;
            if (IsTakingSnapShot) return;

            // Blocks re-entry and disables TakeSnapShot until the finally block clears it.
            IsTakingSnapShot = true;

            Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Get Snap Shot");
            try
            {
                // A running stream is grabbed from the player; otherwise GetQuickSnapShot uses
                // ffmpeg and connects first if needed.
                if (IsStreaming)
                {
                    Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Get VLC snap shot");
                    await GetVideoStreamSnapShot();
                }
                else
                {
                    Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Get quick snapshot");
                    await GetQuickSnapShot();
                }
            }
            catch (Exception ex)
            {
                // Snapshot errors are only logged; Status and Information are left as they were.
                Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Snapshot failed: " + ex.GetType().Name + ": " + ex.Message);
            }
            finally
            {
                IsTakingSnapShot = false;
            }
        }

        /// <summary>
        /// Finds ffmpeg.exe using multiple search strategies.
        /// </summary>
        /// <returns>The full path to ffmpeg.exe, or null if not found.</returns>
        private static string? FindFfmpegPath()
        {
            //Check application base directory first
            string appBase = AppDomain.CurrentDomain.BaseDirectory;
            // Searched in order: application base, the executable's folder, then each PATH entry;
            // the first existing ffmpeg.exe wins.
            string ffmpegPath = Path.Combine(appBase, "ffmpeg.exe");
            if (File.Exists(ffmpegPath)) return ffmpegPath;

            //Check directory of the entry executable
            var processModule = Process.GetCurrentProcess().MainModule;
            string? exePath = processModule?.FileName;
            if (exePath != null)
            {
                string? exeDir = Path.GetDirectoryName(exePath);
                if (exeDir != null)
                {
                    ffmpegPath = Path.Combine(exeDir, "ffmpeg.exe");
                    if (File.Exists(ffmpegPath)) return ffmpegPath;
                }
            }

            //Fall back to PATH environment variable
            string[] pathDirs = Environment.GetEnvironmentVariable("PATH")?.Split(';') ?? Array.Empty<string>();
            // PATH is split on semicolons; an entry that makes Path.Combine or File.Exists throw
            // is skipped.
            foreach (string dir in pathDirs)
            {
                try
                {
                    string candidate = Path.Combine(dir, "ffmpeg.exe");
                    if (File.Exists(candidate)) return candidate;
                }
                catch
                {
                    // Ignore invalid PATH entries
                }
            }

            return null;
        }

        /// <summary>
        /// Captures a single frame from the RTSP stream using ffmpeg.
        /// </summary>
        private async Task<BitmapImage?> CaptureFrameWithFfmpegAsync(CancellationToken ct)
        {
            var ffmpegPath = FindFfmpegPath();
            if (ffmpegPath == null) return null;

            var tempDir = Path.Combine(Path.GetTempPath(), "VBoxVideo");
            Directory.CreateDirectory(tempDir);
            var tempPath = Path.Combine(tempDir, $"quick_{Guid.NewGuid():N}.png");

            try
            {
                Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Found FFMPEG");
                // ffmpeg overwrites any existing file, logs only warnings, reads RTSP over TCP
                // with a -timeout of 10000000, and writes a single video frame as a PNG.
                var psi = new ProcessStartInfo
                {
                    FileName = ffmpegPath,
                    Arguments =
                        $"-y -loglevel warning -rtsp_transport tcp -timeout 10000000 " +
                        $"-i \"{VideoUrl}\" -frames:v 1 \"{tempPath}\"",
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardError = true
                };

                using var process = Process.Start(psi);
                if (process == null)
                {
                    Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Process did not start");
                    return null;
                }

                // Cancelling the token, such as the two-minute limit in GetQuickSnapShot, kills
                // ffmpeg; the registration is released when the method returns.
                using var _ = ct.Register(() => { try { if (!process.HasExited) process.Kill(); } catch { } });

                // Stderr is read to the end before waiting for exit, so a full pipe cannot stall
                // ffmpeg, and the text is logged if the capture fails.
                string stdErr = await process.StandardError.ReadToEndAsync(ct);
                await process.WaitForExitAsync(ct);

                // Both a zero exit code and an existing file are needed before the PNG is loaded.
                if (process.ExitCode == 0 && File.Exists(tempPath))
                {
                    var bitmap = new BitmapImage();

                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(tempPath);
                    bitmap.EndInit();
                    bitmap.Freeze();
                    Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Returm FFMPEG bitmap");
                    return bitmap;
                }

                Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage($"FFMEG capture failec (exit {process.ExitCode}): {stdErr}");
                return null;
            }
            finally
            {
                // The PNG is removed whatever the outcome; with OnLoad the bitmap already holds
                // its pixels.
                try { if (File.Exists(tempPath)) File.Delete(tempPath); } catch { }
            }
        }

        /// <summary>
        /// Grabs a single frame from the RTSP stream:
        /// 1. connect to RTSP network, unless already connected
        /// 2. Wait for camera to initialise
        /// 3. Capture one frame from RTSP using ffmpeg.exe
        /// 4. Disconnect from camera RTSP network, if step 1 connected to it
        /// </summary>
        /// <returns>Task for the operation.</returns>
        private async Task GetQuickSnapShot()
        {
            var network = SelectedNetwork;
            if (network == null) return;
            if (IsConnecting) return;

            // A network that is already connected is used as it is, and stays connected.
            bool wasConnected = ConnectedNetwork != null;
            // The two-minute limit covers the probe wait and the ffmpeg run, not the connect step,
            // which has its own timeouts.
            using var cts = new CancellationTokenSource(TimeSpan.FromMinutes(2));
            try
            {
                try
                {
                    if (!wasConnected)
                    {
                        await ConnectToNetworkAsync();
                    }

                    // ConnectedNetwork is null here when the connect failed, in which case
                    // ConnectToNetworkAsync has already set Status and Information.
                    if (ConnectedNetwork != null)
                    {
                        var reachable = await WaitForRtspConnectivityAsync(cts.Token);
                        if (!reachable)
                        {
                            Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Could not reach video server for quick snapshot");
                            return;
                        }

                        BitmapImage? frame = null;
                        Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Capture frame with FFMPEG");
                        frame = await CaptureFrameWithFfmpegAsync(cts.Token);
                        if (frame != null)
                        {
                            Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Set SnapShotImage");
                            // The image setter raises PropertyChanged and refreshes ClearSnapShot
                            // on the dispatcher.
                            SnapShotImage = frame;
                        }
                    }
                    else
                    {
                        Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Failed to connect for quick snapshot");
                        return;
                    }
                }
                catch (OperationCanceledException)
                {
                    // fall through to finally for disconnect
                }
                catch
                {
                    // fall through to finally for disconnect
                }
            }
            finally
            {
                // Only a connection made here is dropped, which also restarts scanning; if the
                // connect failed, ConnectedNetwork is null and the disconnect returns at once.
                if (!wasConnected)
                {
                    Racelogic.Utilities.RLLogger.GetLogger().LogShortMessage("Disconnect");
                    await DisconnectFromNetworkAsync();
                }
            }
        }

        #endregion Video streaming

        /// <summary>
        /// Called when the product type changes to a message.
        /// </summary>
        /// <param name="message">The ProductTypeChangedMessage values.</param>
        public async void Receive(ProductTypeChangedMessage message)
        {
            // Only a different product type resets state; the same value again is ignored.
            if (_productType != message.Value)
            {
                _productType = message.Value;
                // Scanning stops, and this method does not restart it.
                StopScanning();
                _videoStartCts?.Cancel();
                VideoStreamStop();
                if (_connectedNetwork is not null)
                {
                    try
                    {
                        // Disconnect errors are ignored; the local state below is cleared either
                        // way.
                        await NativeWifi.DisconnectNetworkAsync(_connectedNetwork.InterfaceId, TimeSpan.FromSeconds(5));
                    }
                    catch
                    {
                    }

                    // Checked again after the await before the entry's flags are cleared.
                    if (_connectedNetwork is not null)
                    {
                        _connectedNetwork.IsConnected = false;
                        _connectedNetwork.Status = "";
                    }
                    ConnectedNetwork = null;
                }

                // Emptying the list drops entries matched against the old product.
                Networks = new List<VBoxVideoNetwork>();
                SelectedNetwork = null;
            }
        }

        /// <summary>
        /// Checks if the SSID is of the specified product type.
        /// </summary>
        /// <param name="ssid">The SSID to check.</param>
        /// <param name="product">The product type.</param>
        /// <returns>True if network is the specified type, otherwise false.</returns>
        private static bool IsTargetNetwork(string ssid, ProductType product)
        {
            // VVH SSIDs are listed for every product except HD1, and HD1- SSIDs for every product
            // except HD2; with HD1, for example, VVH012345 is rejected while HD1-0042 is accepted.
            return IsProductNetwork("VVH", ProductType.HD1, ssid, product) || IsProductNetwork("HD1-", ProductType.HD2, ssid, product);
        }

        /// <summary>
        /// Checks if the SSID is of the correct remainder of characters after the SSID, e.g. HD1-XXXX and VVHXXXXXX.
        /// Where XXXX is a number and VVH is the prefix.
        /// </summary>
        /// <param name="prefix">The SSID prefix.</param>
        /// <param name="excluded">The other product, whose list hides this prefix: VVH (HD2 units) is hidden for HD1, HD1- for HD2.</param>
        /// <param name="ssid">The SSID to check.</param>
        /// <param name="product">The product type to check.</param>
        /// <returns>True if matched.</returns>
        private static bool IsProductNetwork(string prefix, ProductType excluded, string ssid, ProductType product)
        {
            // The prefix match ignores case, so hd1-0042 also qualifies.
            if (!ssid.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return false;
            if (product == excluded) return false;
            var remainder = ssid[prefix.Length..];
            // The whole remainder must parse as an int, so an empty remainder or letters fail,
            // while int.TryParse still accepts surrounding spaces and a leading sign.
            return int.TryParse(remainder, out _);
        }

        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization keeps the finalizer from running the teardown a second
            // time.
            DisposeOfThis();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Internal dispose logic.
        /// </summary>
        private void DisposeOfThis()
        {
            // The flag lets teardown run only once.
            if (disposed) return;
            else disposed = true;

            // Scanning stops first, so the loop cannot start a scan during teardown.
            StopScanning();

            _videoStartCts?.Cancel();
            _videoStartCts?.Dispose();

            // The player is disposed before the LibVLC instance it was made from.
            VideoStreamStop();
            _libVlc?.Dispose();
            _libVlc = null;

            if (ConnectedNetwork != null)
            {
                try
                {
                    // Synchronous disconnect, since disposal cannot await; errors are ignored.
                    NativeWifi.DisconnectNetwork(ConnectedNetwork.InterfaceId);
                }
                catch
                {
                }

                ConnectedNetwork = null;
            }
        }

        /// <summary>
        /// Flag to signal that we have already been disposed of.
        /// </summary>
        private bool disposed
        {
            get;
            set;
        } = false;
    }
}
