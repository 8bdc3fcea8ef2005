/*
 * Holds the details of one Wi-Fi network as a bindable object. Plain auto-properties store its
 * identity, signal and security data. IsConnected and Status raise PropertyChanged only when their
 * value actually changes, so bound views refresh on real updates only.
 */
using ManagedNativeWifi;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZenveTec.Comms
{
    public class VBoxVideoNetwork : INotifyPropertyChanged
    {
        public string Ssid { get; set; } = "";
        private bool _isConnected = false;
        public int SignalQuality { get; set; }
        public string Authentication { get; set; } = "";
        public AuthenticationAlgorithm AuthAlgorithm { get; set; }
        public CipherAlgorithm CipherAlgorithm { get; set; }
        public Guid InterfaceId { get; set; }
        public string ProfileName { get; set; } = "";

        public BssType BssType { get; set; }
        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                // Equal assignments are skipped, so setting true twice raises the event once.
                if (value != _isConnected)
                {
                    _isConnected = value;
                    RaisePropertyChanged(nameof(IsConnected));
                }
            }
        }

        private string _status = "";
        public string Status
        {
            get => _status;
            set
            {
                // String inequality compares text, so assigning a different instance with the same
                // characters raises no event.
                if (value != _status)
                {
                    _status = value;
                    RaisePropertyChanged(nameof(Status));
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        private void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
