namespace ZenveTec
{
    using System.Windows;
    using System.Windows.Controls;
    using ActiproSoftware.Text.Searching;
    using ActiproSoftware.Windows.Controls.Ribbon.Controls;
    using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
    using ActiproSoftware.Windows.Imaging;
    using Racelogic.CanPackage;
    using Racelogic.Core;
    using Racelogic.Core.Win;
    using Racelogic.DataSource;
    using Racelogic.DataSource.Model;
    using Racelogic.DataSource.Query;
    using Racelogic.FileRoutines;
    using Racelogic.MathsChannel;
    using Racelogic.Utilities;
    using Racelogic.Utilities.Conversions;
    using Racelogic.WPF.Controls;
    using ZenveTec.Settings;
    using ZenveTec.VideoCore;
}
