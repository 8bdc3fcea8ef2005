namespace ZenveTec
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;

    using CommunityToolkit.Mvvm.Messaging;

    using Microsoft.Win32;

    using Racelogic.CanPackage;
    using Racelogic.Core;
    using Racelogic.FileRoutines;
    using Racelogic.Utilities.Conversions;
    using Racelogic.WPF.Controls;

    using ZenveTec.Settings;
    using ZenveTec.VideoCore;

    using Path = System.IO.Path;
}
