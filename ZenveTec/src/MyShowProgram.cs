namespace ZenveTec
{
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;

    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Render;
    using ActiproSoftware.Text.Searching;
    using ActiproSoftware.Text.Utility;

    using CommunityToolkit.Mvvm.Messaging;

    using Microsoft.Win32;

    using Racelogic.CanPackage;
    using Racelogic.Core;
    using Racelogic.Core.String;
    using Racelogic.Core.Win;
    using Racelogic.DataSource;
    using Racelogic.DataSource.Model;
    using Racelogic.DataSource.Query;
    using Racelogic.FileRoutines;
    using Racelogic.MathsChannel;
    using Racelogic.Utilities;
    using Racelogic.Utilities.Conformance;
    using Racelogic.Utilities.Conversions;
    using Racelogic.Utilities.Manipulation;
    using Racelogic.WPF.Controls;
    using Racelogic.WPF.Utilities;

    using VebFramework;

    using VOX.Commands;
    using VOX.ReaderOs;

    using ZenveTec.Controllers;
    using ZenveTec.Dictionaries;
    using ZenveTec.LapTimers;
    using ZenveTec.Messages;
    using ZenveTec.PerformanceTestDataModel;
    using ZenveTec.Settings;
    using ZenveTec.Shared;
    using ZenveTec.VideoCore;
}
