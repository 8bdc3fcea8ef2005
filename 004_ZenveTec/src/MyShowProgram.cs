namespace ZenveTec
{
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;


    using CommunityToolkit.Mvvm.Messaging;

    using Microsoft.Win32;

    using Racelogic.CanPackage;
    using Racelogic.Core;
    using Racelogic.Core.Win;
    using Racelogic.DataSource;
    using Racelogic.FileRoutines;
    using Racelogic.MathsChannel;
    using Racelogic.Utilities;
    using Racelogic.WPF.Controls;
    using Racelogic.WPF.Utilities;



    using ZenveTec.Messages;
    using ZenveTec.Settings;
}
