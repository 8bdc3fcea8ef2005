// Stand-in for the outside library's ManagedNativeWifi.NetworkIdentifier (not served by any registry).
// A network name (SSID) as raw bytes, shown as UTF-8 text.
using System.Text;

namespace ManagedNativeWifi
{
    public class NetworkIdentifier
    {
        private readonly byte[] rawBytes;

        public NetworkIdentifier(byte[] rawBytes)
        {
            this.rawBytes = rawBytes ?? new byte[0];
        }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(rawBytes);
        }
    }
}
