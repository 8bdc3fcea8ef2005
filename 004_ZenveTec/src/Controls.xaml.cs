namespace ZenveTec
{
    using System.Windows;

    using ActiproSoftware.Windows;

    using CommunityToolkit.Mvvm.Messaging;

    using Racelogic.CanPackage;
    using Racelogic.Core;
    using Racelogic.Core.Win;
    using Racelogic.DataSource;
    using Racelogic.FileRoutines;
    using Racelogic.MathsChannel;
    using Racelogic.Utilities;
    using Racelogic.WPF.Controls;



    using ZenveTec.Comms;
    using ZenveTec.Settings;
}
