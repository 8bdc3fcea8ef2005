// Stand-in for the outside library's ManagedNativeWifi enumerations (not served by any registry).
// Only the values that the callers name.
namespace ManagedNativeWifi
{
    /// <summary>
    /// How a network authenticates a client.
    /// </summary>
    public enum AuthenticationAlgorithm
    {
        Open,
        WPA,
        WPA_PSK,
        RSNA_PSK,
        WPA3_SAE,
    }

    /// <summary>
    /// How a network encrypts its traffic (no value is named by the callers).
    /// </summary>
    public enum CipherAlgorithm
    {
    }

    /// <summary>
    /// Kind of network to join; Any lets the radio pick.
    /// </summary>
    public enum BssType
    {
        Any,
    }

    /// <summary>
    /// State of a wireless interface.
    /// </summary>
    public enum InterfaceState
    {
        Connected,
    }

    /// <summary>
    /// Scope of a stored network profile.
    /// </summary>
    public enum ProfileType
    {
        AllUser,
    }
}
