namespace ZenveTec
{
    using System.Windows;
    using System.Xml.Serialization;
    using Racelogic.CanPackage;
    using Racelogic.Utilities;
    using ZenveTec.Settings;
}
