// Stand-in for the outside library's ManagedNativeWifi.AvailableNetworkPack (not served by any registry).
// One network seen by a scan of one wireless interface.
namespace ManagedNativeWifi
{
    public class AvailableNetworkPack
    {
        public AvailableNetworkPack(InterfaceInfo interfaceInfo, NetworkIdentifier ssid, BssType bssType,
            int signalQuality, string profileName, AuthenticationAlgorithm authenticationAlgorithm,
            CipherAlgorithm cipherAlgorithm)
        {
            InterfaceInfo = interfaceInfo;
            Ssid = ssid;
            BssType = bssType;
            SignalQuality = signalQuality;
            ProfileName = profileName ?? "";
            AuthenticationAlgorithm = authenticationAlgorithm;
            CipherAlgorithm = cipherAlgorithm;
        }

        public InterfaceInfo InterfaceInfo { get; }

        public NetworkIdentifier Ssid { get; }

        public BssType BssType { get; }

        /// <summary>Signal quality, 0 to 100.</summary>
        public int SignalQuality { get; }

        /// <summary>Name of the stored profile for this network, or empty.</summary>
        public string ProfileName { get; }

        public AuthenticationAlgorithm AuthenticationAlgorithm { get; }

        public CipherAlgorithm CipherAlgorithm { get; }
    }
}
