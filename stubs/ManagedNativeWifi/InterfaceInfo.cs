// Stand-in for the outside library's ManagedNativeWifi.InterfaceInfo (not served by any registry).
// A wireless interface: its id and its state.
using System;

namespace ManagedNativeWifi
{
    public class InterfaceInfo
    {
        public InterfaceInfo(Guid id, InterfaceState state)
        {
            Id = id;
            State = state;
        }

        public Guid Id { get; }

        public InterfaceState State { get; }
    }
}
