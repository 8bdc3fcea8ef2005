namespace ZenveTec
{
    using System.ComponentModel.DataAnnotations;
    using System.Text.Json;
    using System.Xml.Serialization;
    using Racelogic.CanPackage;
    using Racelogic.Core;
    using Racelogic.DataSource;
    using ZenveTec.Settings;
}
