namespace ZenveTec
{
    using System.Windows;
    using System.Xml.Serialization;
    using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
    using Racelogic.CanPackage;
    using Racelogic.Utilities;
    using Racelogic.Utilities.Conversions;
    using ZenveTec.Settings;
}
