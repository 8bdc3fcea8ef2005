namespace ZenveTec
{
    using System.Text.Json;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;


    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;

    using Racelogic.CanPackage;
    using Racelogic.Core;
    using Racelogic.Licensing;
    using Racelogic.MathsChannel;
    using Racelogic.Permissions;
    using Racelogic.WPF.Controls;
    using Racelogic.WPF.Utilities;

    using ZenveTec.Comms;
    using ZenveTec.FileRoutines;
    using ZenveTec.Messages;
    using ZenveTec.Settings;


    using Thread = System.Threading.Thread;
}
