namespace ZenveTec
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using Racelogic.Core;
    using Racelogic.Core.Win;
    using Racelogic.DataSource;
    using Racelogic.WPF.Controls;
    using Racelogic.WPF.Utilities;
    using ZenveTec.Settings;
}
