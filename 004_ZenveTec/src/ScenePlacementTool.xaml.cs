namespace ZenveTec
{
    using System.Windows;
    using System.Windows.Controls;
    using Racelogic.CanPackage;
    using Racelogic.Core;
    using Racelogic.Core.Win;
    using Racelogic.DataSource;
    using Racelogic.FileRoutines;
    using Racelogic.MathsChannel;
    using Racelogic.Utilities;
    using Racelogic.WPF.Controls;
    using ZenveTec.Settings;
}
