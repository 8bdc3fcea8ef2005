namespace ZenveTec
{
    using System.Windows;

    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Searching;
    using ActiproSoftware.Windows;
    using ActiproSoftware.Windows.Controls.Docking.Primitives;

    using CommunityToolkit.Mvvm.Messaging;

    using Racelogic.CanPackage;
    using Racelogic.Core;
    using Racelogic.Core.Win;
    using Racelogic.DataSource;
    using Racelogic.DataSource.Model;
    using Racelogic.FileRoutines;
    using Racelogic.MathsChannel;
    using Racelogic.Utilities;
    using Racelogic.Utilities.Conversions;
    using Racelogic.WPF.Controls;

    using VebFramework;

    using VOX.ReaderOs;

    using ZenveTec.Comms;
    using ZenveTec.Controllers;
    using ZenveTec.Settings;
    using ZenveTec.Shared;
    using ZenveTec.VideoCore;
}
