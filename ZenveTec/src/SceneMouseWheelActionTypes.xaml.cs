namespace ZenveTec
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using Racelogic.Core;
    using Racelogic.Core.String;
    using Racelogic.Core.Win;
    using Racelogic.DataSource;
    using Racelogic.DataSource.Model;
    using Racelogic.Utilities.Conversions;
    using Racelogic.WPF.Controls;
    using Racelogic.WPF.Utilities;
    using VebFramework;
    using VebFramework.Models;
    using VOX.ReaderOs;
    using ZenveTec.Controllers;
    using ZenveTec.LapTimers;
    using ZenveTec.Settings;
    using ZenveTec.VideoCore;
}
