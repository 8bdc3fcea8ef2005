namespace ZenveTec
{
    using System.ComponentModel.DataAnnotations;
    using System.Text.Json;
    using System.Xml.Serialization;
    using Racelogic.CanPackage;
    using Racelogic.Core;
    using Racelogic.DataSource;
    using Racelogic.DataSource.Query;
    using Racelogic.Utilities.Conversions;
    using VebFramework.Controls;
    using VebFramework.DataTypes;
    using ZenveTec.Annotations;
    using ZenveTec.Controllers;
    using ZenveTec.Settings;
    using ZenveTec.Shared;
    using ZenveTec.VideoCore;
}
