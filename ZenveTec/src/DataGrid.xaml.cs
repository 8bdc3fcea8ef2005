/*
 * Mouse-wheel and left-button action choices for the scene, with implicit values and no localized
 * descriptions.
 */
namespace ZenveTec
{
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;

    using ActiproSoftware.Windows.Themes;

    using Racelogic.DataSource;
    using Racelogic.FileRoutines;
    using Racelogic.Utilities;
    using Racelogic.WPF.Controls;
    using Racelogic.WPF.Utilities;

    using ZenveTec.Settings;

    using Timer = System.Timers.Timer;
    using UserControl = System.Windows.Controls.UserControl;

    /// <summary>
    /// Valued by declared order: ZoomInOut = 0, ScrollUpDown = 1, ScrollLeftRight = 2.
    /// </summary>
    public enum SceneMouseWheelActionType
    {
        ZoomInOut,
        ScrollUpDown,
        ScrollLeftRight
    }

    /// <summary>
    /// Left-button choices run from Select = 0 to Scroll = 3.
    /// </summary>
    public enum SceneLeftMouseButtonActionType
    {
        Select,
        ZoomIn,
        ZoomOut,
        Scroll
    }
}
