/*
 * Defines the configuration commands as an enum in which every member carries a Description
 * attribute holding its command string; the numeric values run consecutively from 0 to 17, with
 * None as 0.
 */
using System.ComponentModel;

namespace ZenveTec.Comms;

public enum ConfigurationCommand
{
    /// <summary>
    /// None is 0, so a default or uninitialized ConfigurationCommand reads as None.
    /// </summary>
    [Description("None")]
    None = 0,

    [Description("unitInfo")]
    UnitInfo = 1,

    [Description("trackVersion")]
    TrackVersion = 2,

    [Description("cameraVersion")]
    CameraVersion = 3,

    [Description("cameraInfo")]
    CameraInfo = 4,

    [Description("exposure")]
    Exposure = 5,

    /// <summary>
    /// The Description strings vary in casing style, so any lookup by Description must use this
    /// exact text.
    /// </summary>
    [Description("currentexposure")]
    CurrentExposure = 6,

    [Description("videoMode")]
    VideoMode = 7,

    [Description("blScan")]
    BluetoothScan = 8,

    [Description("blRegList")]
    RegisteredBluetoothDevicesList = 9,

    [Description("blRegAdd")]
    RegisteredBluetoothDevicesAdd = 10,

    [Description("blRegRemove")]
    RegisteredBluetoothDevicesRemove = 11,

    [Description("ProductionTestUSB")]
    ProductionTestUSB = 12,

    [Description("SetUTCOffset")]
    SetUtcOffset = 13,

    [Description("StreamCFGDelete")]
    DeleteStreamingConfiguration = 14,

    [Description("ProductionCLRCFG")]
    ProductionCLRCFG = 15,

    [Description("GetHDMIMode")]
    GetHDMIMode = 16,

    [Description("SetHDMIMode")]
    SetHDMIMode = 17,
}
