// Stand-in for the outside library's Racelogic.WPF.Controls.CAN.Messages.EnableCanFdRequestMessage (not served by any registry).
// Sent by the CAN controls when a CAN FD signal is wanted on a bus that does not have CAN FD enabled.
namespace Racelogic.WPF.Controls.CAN.Messages
{
    public sealed class EnableCanFdRequestMessage
    {
    }
}
