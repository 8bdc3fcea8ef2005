namespace ZenveTec
{
    using System.Text.Json;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;

    using ActiproSoftware.Windows.Controls.Docking;

    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;

    using Racelogic.CanPackage;
    using Racelogic.Core;
    using Racelogic.CoreWPF;
    using Racelogic.Licensing;
    using Racelogic.LocationLab;
    using Racelogic.MathsChannel;
    using Racelogic.Permissions;
    using Racelogic.WPF.Controls;
    using Racelogic.WPF.Controls.CAN.MessageInspector;
    using Racelogic.WPF.Controls.Ribbon;
    using Racelogic.WPF.Utilities;

    using ZenveTec.CanHD;
    using ZenveTec.Comms;
    using ZenveTec.Controllers;
    using ZenveTec.Dictionaries;
    using ZenveTec.FileRoutines;
    using ZenveTec.LapTimers;
    using ZenveTec.Messages;
    using ZenveTec.Settings;
    using ZenveTec.Shared;
    using ZenveTec.VideoCore;

    using VOX.ReaderOs;

    using Thread = System.Threading.Thread;
}
