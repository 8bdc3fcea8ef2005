namespace ZenveTec
{
    using System.Xml.Serialization;
    using Racelogic.WPF.Utilities;
    using ZenveTec.Annotations;
    using ZenveTec.Settings;
}
