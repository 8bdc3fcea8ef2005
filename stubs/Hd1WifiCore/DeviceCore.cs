// Stand-in for the outside library's Hd1WifiCore.DeviceCore (not served by any registry).
// The key rule for an HD1 unit's WiFi is known only to that library, so this refuses rather than guess a key.
using System;

namespace Hd1WifiCore
{
    public static class DeviceCore
    {
        /// <summary>
        /// The WiFi pass phrase of the HD1 unit with this serial number (its SSID is HD1-serial).
        /// </summary>
        public static string Execute(int serialNumber)
        {
            if (serialNumber < 0)
                throw new ArgumentOutOfRangeException(nameof(serialNumber));

            throw new NotSupportedException("The WiFi key of HD1 unit " + serialNumber + " cannot be derived without the Hd1WifiCore library.");
        }
    }
}
