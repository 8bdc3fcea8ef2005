// Stand-in for the outside library's Racelogic.DataSource.VBoxChannel (not served by any registry).
// The standard channels of the GPS logger that a maths channel may use.
namespace Racelogic.DataSource
{
    public enum VBoxChannel
    {
        Timestamp,
        Speed_Horizontal,
        Acceleration_Longitudinal,
        Acceleration_Lateral,
        Acceleration_Vertical,
        Yaw_Rate,
        Height,
        Slip_Angle,
        DGPS_Age,
    }
}
