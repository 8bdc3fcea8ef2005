// Stand-in for the outside library's ManagedNativeWifi.NativeWifi (not served by any registry).
// It has no access to a wireless radio, so it finds no interface and no network, as on a machine without one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ManagedNativeWifi
{
    public static class NativeWifi
    {
        /// <summary>
        /// The wireless interfaces of this machine: none that this stand-in can reach.
        /// </summary>
        public static IEnumerable<InterfaceInfo> EnumerateInterfaces()
        {
            return Enumerable.Empty<InterfaceInfo>();
        }

        /// <summary>
        /// Asks every interface to scan and waits up to the timeout; returns the ids of the interfaces scanned.
        /// </summary>
        public static Task<IEnumerable<Guid>> ScanNetworksAsync(TimeSpan timeout)
        {
            CheckTimeout(timeout);
            return Task.FromResult<IEnumerable<Guid>>(EnumerateInterfaces().Select(i => i.Id).ToList());
        }

        /// <summary>
        /// The networks that the last scan of each interface saw.
        /// </summary>
        public static IEnumerable<AvailableNetworkPack> EnumerateAvailableNetworks()
        {
            // No interface, so no scan result.
            return Enumerable.Empty<AvailableNetworkPack>();
        }

        /// <summary>
        /// The names of the networks that an interface is connected to.
        /// </summary>
        public static IEnumerable<NetworkIdentifier> EnumerateConnectedNetworkSsids()
        {
            // No interface, so no connection.
            return Enumerable.Empty<NetworkIdentifier>();
        }

        /// <summary>
        /// Stores a network profile on an interface; false when there is no such interface.
        /// </summary>
        public static bool SetProfile(Guid interfaceId, ProfileType profileType, string profileXml, string profileSecurity, bool overwrite)
        {
            if (string.IsNullOrWhiteSpace(profileXml))
                throw new ArgumentNullException(nameof(profileXml));

            return HasInterface(interfaceId);
        }

        /// <summary>
        /// Joins the network named by the profile on an interface; false when it could not within the timeout.
        /// </summary>
        public static Task<bool> ConnectNetworkAsync(Guid interfaceId, string profileName, BssType bssType, TimeSpan timeout)
        {
            if (string.IsNullOrWhiteSpace(profileName))
                throw new ArgumentNullException(nameof(profileName));
            CheckTimeout(timeout);

            return Task.FromResult(HasInterface(interfaceId));
        }

        /// <summary>
        /// Leaves the network that an interface is on; false when it could not within the timeout.
        /// </summary>
        public static Task<bool> DisconnectNetworkAsync(Guid interfaceId, TimeSpan timeout)
        {
            CheckTimeout(timeout);
            return Task.FromResult(DisconnectNetwork(interfaceId));
        }

        /// <summary>
        /// Leaves the network that an interface is on; false when there is no such interface.
        /// </summary>
        public static bool DisconnectNetwork(Guid interfaceId)
        {
            return HasInterface(interfaceId);
        }

        private static bool HasInterface(Guid interfaceId)
        {
            return EnumerateInterfaces().Any(i => i.Id == interfaceId);
        }

        private static void CheckTimeout(TimeSpan timeout)
        {
            if (timeout <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(timeout));
        }
    }
}
