using System;
using System.Windows.Media;
using System.Xml.Serialization;
using Racelogic.Core;
using Racelogic.Permissions;
using ZenveTec.Settings.Properties;

namespace ZenveTec
{
    /// <summary>
    /// Enumeration for trigger method of the switching of alternate display.
    /// </summary>
    public enum AlternateDisplayTriggerEvent
    {
        /// <summary>
        /// End of split event.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.FinishSplit), typeof(Hd2Resources))]
        end_split,

        /// <summary>
        /// End of lap event.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.FinishLap), typeof(Hd2Resources))]
        end_lap,

        /// <summary>
        /// Start Test Event.
        /// </summary>
        [LocalizableDescription(nameof(Hd2NotTranslated.TestStarted), typeof(Hd2NotTranslated))]
        started,

        /// <summary>
        /// Finish test.
        /// </summary>
        [LocalizableDescription(nameof(Hd2NotTranslated.TestCompleted), typeof(Hd2NotTranslated))]
        completed,

        /// <summary>
        /// Reset test.
        /// </summary>
        [LocalizableDescription(nameof(Hd2NotTranslated.TestReset), typeof(Hd2NotTranslated))]
        reset,
    }

    /// <summary>
    /// Angle of rotation.
    /// </summary>
    public enum AngleOfRotationType
    {
        /// <summary>
        /// 0 degrees.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.ZeroDegrees), typeof(Hd2Resources))]
        ZeroDegrees = 0,

        /// <summary>
        /// 90 degrees.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.NinetyDegrees), typeof(Hd2Resources))]
        NinetyDegrees,

        /// <summary>
        /// 180 degrees.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.OneHundredAndEightyDegrees), typeof(Hd2Resources))]
        OneHundredAndEightyDegrees,

        /// <summary>
        /// 270 degrees.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.TwoHundredAndSeventyDegrees), typeof(Hd2Resources))]
        TwoHundredAndSeventyDegrees
    }

    /// <summary>
    /// Format to use for time display.
    /// </summary>
    public enum DateFormatType
    {
        /// <summary>
        /// dd/mm/yy.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.ddmmyy), typeof(Hd2Resources))]
        DayMonthYear,

        /// <summary>
        /// mm/dd/yy.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.mmddyy), typeof(Hd2Resources))]
        MonthDayYear,

        /// <summary>
        /// Use DayMonthFullYear.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.ddmmyyyy), typeof(Hd2Resources))]
        DayMonthFullYear,

        /// <summary>
        /// MonthDayFullYear.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.mmddyyyy), typeof(Hd2Resources))]
        MonthDayFullYear
    }

    /// <summary>
    /// The orientation to fill with colour.
    /// </summary>
    public enum FillDirectionType
    {
        /// <summary>
        /// Left to right.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.LeftToRight), typeof(Hd2Resources))]
        LeftToRight = 0,

        /// <summary>
        /// Right to left.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.RightToLeft), typeof(Hd2Resources))]
        RightToLeft,

        /// <summary>
        /// Top to bottom.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.TopToBottom), typeof(Hd2Resources))]
        TopToBottom,

        /// <summary>
        /// Bottom to top.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.BottomToTop), typeof(Hd2Resources))]
        BottomToTop
    }

    /// <summary>
    /// Format to use for latitude and longitude display.
    /// </summary>
    public enum LatLongFormatType
    {
        /// <summary>
        /// Degrees.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Deg), typeof(Hd2Resources))]
        Deg = 0,

        /// <summary>
        /// Degrees with hemisphere.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.DegHem), typeof(Hd2Resources))]
        DegHem,

        /// <summary>
        /// Degrees and minutes.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.DegMin), typeof(Hd2Resources))]
        DegMin,

        /// <summary>
        /// Degrees and minutes with hemisphere.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.DegMinHem), typeof(Hd2Resources))]
        DegMinHem,

        /// <summary>
        /// Degrees, minutes and seconds.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.DegMinSec), typeof(Hd2Resources))]
        DegMinSec,

        /// <summary>
        /// Degrees, minutes and seconds with hemisphere.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.DegMinSecHem), typeof(Hd2Resources))]
        DegMinSecHem,

        /// <summary>
        /// Minutes.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Min), typeof(Hd2Resources))]
        Min,

        /// <summary>
        /// Minutes with hemisphere.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.MinHem), typeof(Hd2Resources))]
        MinHem,

        /// <summary>
        /// Minutes and seconds.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.MinSec), typeof(Hd2Resources))]
        MinSec,

        /// <summary>
        /// Minutes and seconds with hemisphere.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.MinSecHem), typeof(Hd2Resources))]
        MinSecHem
    }

    /// <summary>
    /// Position of the minimum value.
    /// </summary>
    public enum MinimumValuePosition
    {
        /// <summary>
        /// Left.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Left), typeof(Hd2Resources))]
        Left = 0,

        /// <summary>
        /// Right.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Right), typeof(Hd2Resources))]
        Right,

        /// <summary>
        /// Top.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Top), typeof(Hd2Resources))]
        Top,

        /// <summary>
        /// Bottom.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Bottom), typeof(Hd2Resources))]
        Bottom
    }

    /// <summary>
    /// Character used for padding.
    /// </summary>
    public enum PadCharacterType
    {
        /// <summary>
        /// Space.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Space), typeof(Hd2Resources))]
        Space = 0,

        /// <summary>
        /// Leading zero.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.LeadingZero), typeof(Hd2Resources))]
        Zero
    }

    /// <summary>
    /// Direction of rotation.
    /// </summary>
    public enum RotationType
    {
        /// <summary>
        /// Clockwise.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Clockwise), typeof(Hd2Resources))]
        Clockwise = 0,

        /// <summary>
        /// Anti-clockwise.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.AntiClockwise), typeof(Hd2Resources))]
        AntiClockwise
    }

    /// <summary>
    /// Shape types.
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Rectangle.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Rectangle), typeof(Hd2Resources))]
        Rectangle = 0,

        /// <summary>
        /// Ellipse.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Ellipse), typeof(Hd2Resources))]
        Ellipse,

        /// <summary>
        /// Semicircle.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Semicircle), typeof(Hd2Resources))]
        Semicircle,

        /// <summary>
        /// Line.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Line), typeof(Hd2Resources))]
        Line,

        /// <summary>
        /// Triangle.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Triangle), typeof(Hd2Resources))]
        Triangle
    }

    /// <summary>
    /// Text alignment.
    /// </summary>
    public enum TextAlignmentType
    {
        /// <summary>
        /// Left.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Left), typeof(Hd2Resources))]
        Left = 0,

        /// <summary>
        /// Right.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Right), typeof(Hd2Resources))]
        Right
    }

    /// <summary>
    /// Format to use for time of day display.
    /// </summary>
    public enum TimeFormatType
    {
        /// <summary>
        /// hh:mm:ss.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.hhmmss), typeof(Hd2Resources))]
        HoursMinutesSeconds = 0,

        /// <summary>
        /// hh:mm.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.hhmm), typeof(Hd2Resources))]
        HoursMinutes,

        /// <summary>
        /// mm:ss.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.mmss), typeof(Hd2Resources))]
        MinutesSeconds,

        /// <summary>
        /// ss.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.ss), typeof(Hd2Resources))]
        Seconds
    }
}

namespace ZenveTec.Settings
{
    /// <summary>
    /// Enums.
    /// </summary>
    public enum AdvancedLoggingEvent
    {
        /// <summary>
        /// Start logging.
        /// </summary>
        StartLogging,

        /// <summary>
        /// Stop logging.
        /// </summary>
        StopLogging,
    }

    /// <summary>
    /// Enums.
    /// </summary>
    public enum AlcGainType
    {
        /// <summary>
        /// ALC Gain -12db.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.MinusTwelvedB), typeof(Hd2Resources))]
        MinusTwelvedB = -12,

        /// <summary>
        /// ALC Gain -9db.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.MinusNinedB), typeof(Hd2Resources))]
        MinusNinedB = -9,

        /// <summary>
        /// ALC Gain -6db.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.MinusSixdB), typeof(Hd2Resources))]
        MinusSixdB = -6,

        /// <summary>
        /// ALC Gain -3db.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.MinusThreedB), typeof(Hd2Resources))]
        MinusThreedB = -3,

        /// <summary>
        /// ALC Gain 0db.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.ZerodB), typeof(Hd2Resources))]
        ZerodB = 0,

        /// <summary>
        /// ALC Gain +3db.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.ThreedB), typeof(Hd2Resources))]
        ThreedB = 3,

        /// <summary>
        /// ALC Gain +6db.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.SixdB), typeof(Hd2Resources))]
        SixdB = 6,

        /// <summary>
        /// ALC Gain +9db.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.NinedB), typeof(Hd2Resources))]
        NinedB = 9,

        /// <summary>
        /// ALC Gain +12db.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.TwelvedB), typeof(Hd2Resources))]
        TwelvedB = 12,

        /// <summary>
        /// Gain is set to Auto.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Auto), typeof(Hd2Resources))]
        Auto = 50,
    }

    /// <summary>
    /// ALC sensitivity type Enumeration.
    /// </summary>
    public enum AlcSensitivityType
    {
        /// <summary>
        /// High.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.High), typeof(Hd2Resources))]
        high,

        /// <summary>
        /// Medium.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Medium), typeof(Hd2Resources))]
        medium,

        /// <summary>
        /// Low.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Low), typeof(Hd2Resources))]
        low,

        /// <summary>
        /// Off.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.OffFixedGain), typeof(Hd2Resources))]
        off,
    }

    /// <summary>
    /// Audio channel types.
    /// </summary>
    public enum AudioChannelsType
    {
        /// <summary>
        /// Record mono.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Mono), typeof(Hd2Resources))]
        [SupportedProducts(
            ProductType.None,
            ProductType.HD2
            )]
        mono = 0,

        /// <summary>
        /// Record stereo.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Stereo), typeof(Hd2Resources))]
        [SupportedProducts(
            ProductType.None,
            ProductType.HD2
            )]
        stereo,

        /// <summary>
        /// 50/50 mix internal and external.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Mixed), typeof(Hd2Resources))]
        [SupportedProducts(
           ProductType.HD1
           )]
        mixed,

        /// <summary>
        /// External mic only.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Audio_External), typeof(Hd2Resources))]
        [SupportedProducts(
           ProductType.HD1
           )]
        audio_ext,

        /// <summary>
        /// Internal mic only.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Audio_Internal), typeof(Hd2Resources))]
        [SupportedProducts(
           ProductType.HD1
           )]
        audio_int,

        /// <summary>
        /// No audio required.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Mute), typeof(Hd2Resources))]
        [SupportedProducts(
            ProductType.None,
            ProductType.HD2,
            ProductType.HD1
            )]
        none
    }

    /// <summary>
    /// BluetoothButton modes.
    /// </summary>
    public enum BluetoothButtonModeType
    {
        /// <summary>
        /// None: no action taken when HD2Button is pressed.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.None), typeof(Hd2Resources))]
        None = 0,

        /// <summary>
        /// ToggleLogging: toggles logging on/off when HD2Button is pressed.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Logging), typeof(Hd2Resources))]
        ToggleLogging,

        /// <summary>
        /// Marker: Marks an event when HD2Button is pressed.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.EventMarker), typeof(Hd2Resources))]
        Marker,

        /// <summary>
        /// SetGate: Set the gate location when the HD2Button pressed.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.SetGates), typeof(Hd2Resources))]
        SetGates,
    }

    /// <summary>
    /// Available camera position.
    /// </summary>
    public enum CameraLocationType
    {
        /// <summary>
        /// TopLeft.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.TopLeft), typeof(Hd2Resources))]
        TopLeft = 0,

        /// <summary>
        /// TopRight.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.TopRight), typeof(Hd2Resources))]
        TopRight,

        /// <summary>
        /// BottomLeft.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.BottomLeft), typeof(Hd2Resources))]
        BottomLeft,

        /// <summary>
        /// BottomRight.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.BottomRight), typeof(Hd2Resources))]
        BottomRight
    }

    /// <summary>
    /// Camera display mode.
    /// </summary>
    public enum CameraModeType
    {
        /// <summary>
        /// PictureInPicture - one camera display on top of main screen.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.PictureInPicture), typeof(Hd2Resources))]
        PictureInPicture = 0,

        /// <summary>
        /// TwoCamera - two cameras with their own screens in half screen mode.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.TwoCamera), typeof(Hd2Resources))]
        TwoCamera = 1,

        /// <summary>
        /// FloatingCamera - one camera that has 1024 pixels available for panning to focus on key information in the view.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.FloatingCamera), typeof(Hd2Resources))]
        FloatingCamera = 2
    }

    /// <summary>
    /// The CanInputSourceType enum describes the available sources for the CAN channels.
    /// </summary>
    public enum CanInputSourceType
    {
        /// <summary>
        /// RacelogicModule source type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.MelmevoModule), typeof(Hd2Resources))]
        RacelogicModule = 0,

        /// <summary>
        /// UserConfigurable source type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.UserConfigurable), typeof(Hd2Resources))]
        UserConfigurable,

        /// <summary>
        /// VehicleDatabase source type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.VehicleDatabase), typeof(Hd2Resources))]
        VehicleDatabase,

        /// <summary>
        /// Lidar source type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.LidarSource), typeof(Hd2Resources))]
        Lidar
    }

    /// <summary>
    /// The CanModeType enum describes the available modes for the CAN channels.
    /// </summary>
    public enum CanModeType
    {
        /// <summary>
        /// Vehicle Communication Interface.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Vci), typeof(Hd2Resources))]
        Vci = 0,

        /// <summary>
        /// Racelogic Output.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.MelmevoOutput), typeof(Hd2Resources))]
        RacelogicOutput,

        /// <summary>
        /// Racelogic Output with VCI output.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.MelmevoAndVci), typeof(Hd2Resources))]
        RacelogicAndVci
    }

    /// <summary>
    /// Source type for CAN or Bluetooth.
    /// </summary>
    public enum CanOrBluetoothSourceType
    {
        /// <summary>
        /// Bluetooth OBD source.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.BluetoothObd), typeof(Hd2Resources))]
        BluetoothObd = 0,

        /// <summary>
        /// CAN database source selected.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.CanDatabase), typeof(Hd2Resources))]
        CanDatabase = 1,

        /// <summary>
        /// RL Module source.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.RlModule), typeof(Hd2Resources))]
        RlModule = 2,

        /// <summary>
        /// VehicleDatabase source.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.VehicleDatabase), typeof(Hd2Resources))]
        VehicleDatabase = 3,

        /// <summary>
        /// User source.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.User), typeof(Hd2Resources))]
        User = 4,

        /// <summary>
        /// Lidar source.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.LidarSource), typeof(Hd2Resources))]
        Lidar = 5,

        /// <summary>
        /// Driver info source.
        /// </summary>
        DriverInfo = 6,
    }

    /// <summary>
    /// DGPS Mode Type.
    /// </summary>
    public enum DgpsModeType
    {
        /// <summary>
        /// None.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.None), typeof(Hd2Resources))]
        None = 0,

        /// <summary>
        /// SBAS.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Sbas), typeof(Hd2Resources))]
        Sbas,

        /// <summary>
        /// TwentyCm_Rtk.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.TwentyCm), typeof(Hd2Resources))]
        TwentyCm_Rtk,

        /// <summary>
        /// FortyCm_Rtcm.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.FortyCm), typeof(Hd2Resources))]
        FortyCm_Rtcm
    }

    /// <summary>
    /// Overlay element types.
    /// </summary>
    public enum ElementType
    {
        /// <summary>
        /// No element.
        /// </summary>
        None,

        /// <summary>
        /// Bar element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Bar), typeof(Hd2Resources))]
        Bar,

        /// <summary>
        /// Colour Block element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2NotTranslated.ColourBlock), typeof(Hd2NotTranslated))]
        ColourBlock,

        /// <summary>
        /// BarGraphic element type.
        /// </summary>
        BarGraphic,

        /// <summary>
        /// Gauge element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Gauge), typeof(Hd2Resources))]
        Gauge,

        /// <summary>
        /// GBall element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.GBall), typeof(Hd2Resources))]
        GBall,

        /// <summary>
        /// Group element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Group), typeof(Hd2Resources))]
        Group,

        /// <summary>
        /// Image element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Image), typeof(Hd2Resources))]
        Image,

        /// <summary>
        /// Needle element type.
        /// </summary>
        Needle,

        /// <summary>
        /// NeedleCrossHair element type.
        /// </summary>
        NeedleCrossHair,

        /// <summary>
        /// PiP element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.PiP), typeof(Hd2Resources))]
        PiP,

        /// <summary>
        /// PiPCrop element type.
        /// </summary>
        PiPCrop,

        /// <summary>
        /// Range element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Range), typeof(Hd2Resources))]
        Range,

        /// <summary>
        /// RangeChild element type.
        /// </summary>
        RangeChild,

        /// <summary>
        /// Scene element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Scene), typeof(Hd2Resources))]
        Scene,

        /// <summary>
        /// Shape element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Shape), typeof(Hd2Resources))]
        Shape ,

        /// <summary>
        /// Text element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Text), typeof(Hd2Resources))]
        Text,

        /// <summary>
        /// Track element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Track), typeof(Hd2Resources))]
        Track,

        /// <summary>
        /// Heart Rate element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.HeartRate), typeof(Hd2Resources))]
        HeartRate,

        /// <summary>
        /// Carousel element type.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Carousel), typeof(Hd2Resources))]
        Carousel,

        /// <summary>
        /// Graph element.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Graph), typeof(Hd2Resources))]
        Graph,
    }

    /// <summary>
    /// Camera exposure mode.
    /// </summary>
    public enum Exposure
    {
        /// <summary>
        /// Centre weighted.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Exposure_CentreWeighted), typeof(Hd2Resources))]
        CentreWeighted,

        /// <summary>
        /// Matrix.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Exposure_Matrix), typeof(Hd2Resources))]
        Matrix,

        /// <summary>
        /// Spot.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Exposure_Spot), typeof(Hd2Resources))]
        Spot,
    }

    /// <summary>
    /// Field of View of camera.
    /// </summary>
    public enum FieldOfView : ushort
    {
        /// <summary>
        /// Wide.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.FieldOfView_Wide), typeof(Hd2Resources))]
        Wide = 256,

        /// <summary>
        /// Medium.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.FieldOfView_Medium), typeof(Hd2Resources))]
        Medium = 358,

        /// <summary>
        /// Narrow.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.FieldOfView_Narrow), typeof(Hd2Resources))]
        Narrow = 512,
    }

    /// <summary>
    /// Frame Capture Modes.
    /// </summary>
    public enum FramesPerSecondType
    {
        /// <summary>
        /// 60 fps.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.SixtyFps), typeof(Hd2Resources))]
        Sixty = 60,

        /// <summary>
        /// 30 fps.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.ThirtyFps), typeof(Hd2Resources))]
        Thirty = 30,
    }

    /// <summary>
    /// Geo fencing source type.
    /// </summary>
    public enum GeoFencingSourceType
    {
        /// <summary>
        /// Timestamp.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.GeoFencingTimestamp), typeof(Hd2Resources))]
        Timestamp = 0,

        /// <summary>
        /// Region Status.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.GeoFencingRegionStatus), typeof(Hd2Resources))]
        Status = 1,

        /// <summary>
        /// Period.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.GeoFencingPeriod), typeof(Hd2Resources))]
        Period = 2
    }

    /// <summary>
    /// GPS parameter source types.
    /// </summary>
    public enum GpsParameterSourceType
    {
        /// <summary>
        /// Number of visible GPS satellites.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.Satellites), typeof(Hd2Resources))]
        Satellites,

        /// <summary>
        /// UTC time.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.UtcTime), typeof(Hd2Resources))]
        UtcTime,

        /// <summary>
        /// Vehicle latitude.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Latitude), typeof(Hd2Resources))]
        Latitude,

        /// <summary>
        /// Vehicle longitude.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Longitude), typeof(Hd2Resources))]
        Longitude,
        
        /// <summary>
        /// Speed of vehicle (kilometers or miles per hour).
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.Speed), typeof(Hd2Resources))]
        Speed,
        
        /// <summary>
        /// Vehicle heading relative to WGS84-North (degrees).
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.Heading), typeof(Hd2Resources))]
        Heading,
        
        /// <summary>
        /// Vehicle height above (-ve) or below (+ve) Geoid.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.Height), typeof(Hd2Resources))]
        Height,
        
        /// <summary>
        /// (Tangential) Longitudinal acceleration.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.LongitudinalAcceleration), typeof(Hd2Resources))]
        LongitudinalAcceleration,
        /// <summary>
        /// Lateral Acceleration.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.LateralAcceleration), typeof(Hd2Resources))]
        LateralAcceleration,
        /// <summary>
        /// 2D Acceleration.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.ComboG), typeof(Hd2Resources))]
        ComboG,
        
        /// <summary>
        /// Vertical Speed.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.VerticalSpeed), typeof(Hd2Resources))]
        VerticalSpeed,
        
        /// <summary>
        /// Local time.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.LocalTime), typeof(Hd2Resources))]
        LocalTime,

        /// <summary>
        /// Day of month.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.DayOfMonth), typeof(Hd2Resources))]
        DayOfMonth,

        /// <summary>
        /// Month.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.Month), typeof(Hd2Resources))]
        Month,

        /// <summary>
        /// Year.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.Year), typeof(Hd2Resources))]
        Year,

        /// <summary>
        /// Raw VBOX flags.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.Flags), typeof(Hd2Resources))]
        [DisplayType(RequiredFunction = RegisteredFunction.Flags)]
        Flags,

        /// <summary>
        /// Horizontal accuracy estimate.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.HorizontalPositionAccuracyEstimate), typeof(Hd2Resources))]
        [DisplayType(RequiredFunction = RegisteredFunction.Flags)]
        Hori_acc_mm,

        /// <summary>
        /// Vertical accuracy estimate.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.VerticalPositionAccuracyEstimate), typeof(Hd2Resources))]
        [DisplayType(RequiredFunction = RegisteredFunction.Flags)]
        Vert_acc_mm,

        /// <summary>
        /// Speed accuracy estimate.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.SpeedAccuracyEstimate), typeof(Hd2Resources))]
        [DisplayType(RequiredFunction = RegisteredFunction.Flags)]
        Spd_acc_mm,

        /// <summary>
        /// Heading accuracy estimate.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.HeadingAccuracyEstimate), typeof(Hd2Resources))]
        [DisplayType(RequiredFunction = RegisteredFunction.Flags)]
        Hdg_acc_mm,

        /// <summary>
        /// Position dilution of precision.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.PositionDilutionOfPrecision), typeof(Hd2Resources))]
        [DisplayType(RequiredFunction = RegisteredFunction.Flags)]
        Pos_dop,

        /// <summary>
        /// Distance since powerup.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.DistanceSincePowerup), typeof(Hd2Resources))]
        DistanceSincePowerup,

        /// <summary>
        /// Distance since last stationary.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.DistanceSinceStationary), typeof(Hd2Resources))]
        DistanceSinceStationary,

        /// <summary>
        /// Time stationary.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.TimeStationary), typeof(Hd2Resources))]
        TimeStationary, // 23

        /// <summary>
        /// Time moving.
        /// </summary>
        [LocalizableDescription(nameof(Hd2Resources.TimeMoving), typeof(Hd2Resources))]
        TimeMoving, // 24

        /// <summary>
        /// Actual estimated radius of the turn using GPS speed.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2Resources.RadiusOfTurn), typeof(Hd2Resources))]
        RadiusOfTurn, // 25

        /// <summary>
        /// Gradient as percentage.
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        [LocalizableDescription(nameof(Hd2NotTranslated.GradientPercentage), typeof(Hd2NotTranslated))]
        GradientPercentage, // 26

        /// <summary>
        /// VBOX Solution type.
        /// </summary>
        [LocalizableDescription (nameof(Hd2NotTranslated.VBoxSolutionType), typeof(Hd2NotTranslated))]
        VBoxSolutionType, // 27
    }

    /// <summary>
    /// Hardware Log events.
    /// </summary>
    [Flags]
    public enum HardwareLogFlags
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Camera0.
        /// </summary>
        Camera0 = 1
    }

    /// <summary>
    /// HD-Lite parameter source types.
    /// </summary>
    public enum HdLiteParameterSourceType
    {
        /// <summary>
        /// MyLaps RR power voltage (Volts).
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        Ch0,

        /// <summary>
        /// MyLaps RR antenna feed voltage (Volts).
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        Ch1,

        /// <summary>
        /// MyLaps RR "RRFee" (internal) temperature measurement (Deg Centigrade).
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        Ch2,

        /// <summary>
        /// MyLaps RR external temperature sensor measurement (Deg Centigrade).
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        Ch3,

        /// <summary>
        /// 19v supply voltage (Volts).
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        Ch4,

        /// <summary>
        /// 12v reference heart beat; like a built-in test signal and a short circuit protection for the 12v supply (Volts).
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        Ch5,

        /// <summary>
        /// 5v reference supply (Volts).
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        Ch6,

        /// <summary>
        /// Battery supply voltage (Volts).
        /// </summary>
        [DisplayType(IsNumericValue = true)]
        Ch7
    }
}
