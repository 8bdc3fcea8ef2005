namespace ZenveTec
{
  using Racelogic.Core;

  /// <summary>
  /// Indicates which event to trigger on for the timer display to stop#
  /// </summary>
  public enum AlternateDisplayTriggerEvent
  {
    /// <summary>
    /// Split.
    /// </summary>
    [LocalizableDescription("FinishSplit", typeof(Properties.Resources))]
    end_split = 0,

    /// <summary>
    /// Lap.
    /// </summary>
    [LocalizableDescription("FinishLap", typeof(Properties.Resources))]
    end_lap = 1,

    /// <summary>
    /// Started.
    /// </summary>
    [LocalizableDescription("TestStarted", typeof(Properties.NotTranslated))]
    started = 2,

    /// <summary>
    /// Completed.
    /// </summary>
    [LocalizableDescription("TestCompleted", typeof(Properties.NotTranslated))]
    completed = 3,

    /// <summary>
    /// Reset.
    /// </summary>
    [LocalizableDescription("TestReset", typeof(Properties.NotTranslated))]
    reset = 4
  }

  /// <summary>
  /// Indicates the angle of rotation.
  /// </summary>
  public enum AngleOfRotationType
  {
    /// <summary>
    /// Zero.
    /// </summary>
    [LocalizableDescription("ZeroDegrees", typeof(Properties.Resources))]
    ZeroDegrees = 0,

    /// <summary>
    /// NinetyDegrees.
    /// </summary>
    [LocalizableDescription("NinetyDegrees", typeof(Properties.Resources))]
    NinetyDegrees = 1,

    /// <summary>
    /// One hundred and eighty degrees.
    /// </summary>
    [LocalizableDescription("OneHundredAndEightyDegrees", typeof(Properties.Resources))]
    OneHundredAndEightyDegrees = 2,

    /// <summary>
    /// Two hundred and seventy degrees.
    /// </summary>
    [LocalizableDescription("TwoHundredAndSeventyDegrees", typeof(Properties.Resources))]
    TwoHundredAndSeventyDegrees = 3
  }

  /// <summary>
  /// Indicates the date format.
  /// </summary>
  public enum DateFormatType
  {
    /// <summary>
    /// Day / Month / 2-digit year.
    /// </summary>
    [LocalizableDescription("ddmmyy", typeof(Properties.Resources))]
    DayMonthYear = 0,

    /// <summary>
    /// Month / Day / 2 Digit Year.
    /// </summary>
    [LocalizableDescription("mmddyy", typeof(Properties.Resources))]
    MonthDayYear = 1,

    /// <summary>
    /// Day / Month / 4 Digit Year.
    /// </summary>
    [LocalizableDescription("ddmmyyyy", typeof(Properties.Resources))]
    DayMonthFullYear = 2,

    /// <summary>
    /// Month / Day / 4 Digit Year.
    /// </summary>
    [LocalizableDescription("mmddyyyy", typeof(Properties.Resources))]
    MonthDayFullYear = 3
  }

  /// <summary>
  /// Indicates the direction in which the fill for the indicator will fill.
  /// </summary>
  public enum FillDirectionType
  {
    /// <summary>
    /// Fromt left to the right.
    /// </summary>
    [LocalizableDescription("LeftToRight", typeof(Properties.Resources))]
    LeftToRight = 0,

    /// <summary>
    /// From right to left.
    /// </summary>
    [LocalizableDescription("RightToLeft", typeof(Properties.Resources))]
    RightToLeft = 1,

    /// <summary>
    /// Top to bottom.
    /// </summary>
    [LocalizableDescription("TopToBottom", typeof(Properties.Resources))]
    TopToBottom = 2,

    /// <summary>
    /// Bottom to top.
    /// </summary>
    [LocalizableDescription("BottomToTop", typeof(Properties.Resources))]
    BottomToTop = 3
  }

  /// <summary>
  /// Indicates the Lat / Lon format to display.
  /// </summary>
  public enum LatLongFormatType
  {
    /// <summary>
    /// Deg decimal: -172.789765.
    /// </summary>
    [LocalizableDescription("Deg", typeof(Properties.Resources))]
    Deg = 0,

    /// <summary>
    /// Deg decimal with hemisphere: 172.789765N.
    /// </summary>
    [LocalizableDescription("DegHem", typeof(Properties.Resources))]
    DegHem = 1,

    /// <summary>
    /// Deg min decimal: -50°20.7002'.
    /// </summary>
    [LocalizableDescription("DegMin", typeof(Properties.Resources))]
    DegMin = 2,

    /// <summary>
    /// Deg min deciml with hemisphere: 50°20.7002'N.
    /// </summary>
    [LocalizableDescription("DegMinHem", typeof(Properties.Resources))]
    DegMinHem = 3,

    /// <summary>
    /// Deg min sec with decimal: -50°20'42.012".
    /// </summary>
    [LocalizableDescription("DegMinSec", typeof(Properties.Resources))]
    DegMinSec = 4,

    /// <summary>
    /// Deg min sec wirh decimal and hemisphere: 50°20'42.012"N.
    /// </summary>
    [LocalizableDescription("DegMinSecHem", typeof(Properties.Resources))]
    DegMinSecHem = 5,

    /// <summary>
    /// Min with decimal: -3030.420012'.
    /// </summary>
    [LocalizableDescription("Min", typeof(Properties.Resources))]
    Min = 6,

    /// <summary>
    /// Min with decimal and hemisphere: 3030.420012'N.
    /// </summary>
    [LocalizableDescription("MinHem", typeof(Properties.Resources))]
    MinHem = 7,

    /// <summary>
    /// min sec with decimal: -3030'25.202".
    /// </summary>
    [LocalizableDescription("MinSec", typeof(Properties.Resources))]
    MinSec = 8,

    /// <summary>
    /// min sec with decimal and hemisphere: 3030'25.202"N.
    /// </summary>
    [LocalizableDescription("MinSecHem", typeof(Properties.Resources))]
    MinSecHem = 9 // min sec with decimal and hemisphere: 3030'25.202"N
  }

  /// <summary>
  /// Indicates the position of the minimum value.
  /// </summary>
  public enum MinimumValuePosition
  {
    /// <summary>
    /// Left.
    /// </summary>
    [LocalizableDescription("Left", typeof(Properties.Resources))]
    Left = 0,

    /// <summary>
    /// Right.
    /// </summary>
    [LocalizableDescription("Right", typeof(Properties.Resources))]
    Right = 1,

    /// <summary>
    /// Top.
    /// </summary>
    [LocalizableDescription("Top", typeof(Properties.Resources))]
    Top = 2,

    /// <summary>
    /// Bottom.
    /// </summary>
    [LocalizableDescription("Bottom", typeof(Properties.Resources))]
    Bottom = 3
  }

  /// <summary>
  /// Indicates the pad character type.
  /// </summary>
  public enum PadCharacterType
  {
    /// <summary>
    /// Space.
    /// </summary>
    [LocalizableDescription("Space", typeof(Properties.Resources))]
    Space = 0,

    /// <summary>
    /// Zero.
    /// </summary>
    [LocalizableDescription("LeadingZero", typeof(Properties.Resources))]
    Zero = 1
  }

  /// <summary>
  /// Indicates the type of end condition for a pass or fail test.
  /// </summary>
  public enum PerformanceTestEndType
  {
    /// <summary>
    /// Speed.
    /// </summary>
    [LocalizableDescription("Speed", typeof(Properties.Resources))]
    Speed = 0,

    /// <summary>
    /// Distance.
    /// </summary>
    [LocalizableDescription("Distance", typeof(Properties.Resources))]
    Distance = 1
  }

  /// <summary>
  /// Indicates the type of pass or fail test.
  /// </summary>
  public enum PerformanceTestType
  {
    /// <summary>
    /// 0-60km/h.
    /// </summary>
    [LocalizableDescription("ZeroToSixtyKmh", typeof(Properties.Resources))]
    ZeroToSixtyKmh = 0,

    /// <summary>
    /// 0-100km/h.
    /// </summary>
    [LocalizableDescription("ZeroToOneHundredKmh", typeof(Properties.Resources))]
    ZeroToOneHundredKmh = 1,

    /// <summary>
    /// 0-200km/h.
    /// </summary>
    [LocalizableDescription("ZeroToTwoHundredKmh", typeof(Properties.Resources))]
    ZeroToTwoHundredKmh = 2,

    /// <summary>
    /// 0-300km/h.
    /// </summary>
    [LocalizableDescription("ZeroToThreeHundredKmh", typeof(Properties.Resources))]
    ZeroToThreeHundredKmh = 3,

    /// <summary>
    /// 0-60km/h and one foot roll out.
    /// </summary>
    [LocalizableDescription("ZeroToSixtyKmhOneFootRollout", typeof(Properties.Resources))]
    ZeroToSixtyKmhOneFootRollout = 4,

    /// <summary>
    /// 0-100km/h and one foot roll out.
    /// </summary>
    [LocalizableDescription("ZeroToOneHundredKmhOneFootRollout", typeof(Properties.Resources))]
    ZeroToOneHundredKmhOneFootRollout = 5,

    /// <summary>
    /// 0-200km/h and one foot roll out.
    /// </summary>
    [LocalizableDescription("ZeroToTwoHundredKmhOneFootRollout", typeof(Properties.Resources))]
    ZeroToTwoHundredKmhOneFootRollout = 6,

    /// <summary>
    /// 0-300km/h and one foot roll out.
    /// </summary>
    [LocalizableDescription("ZeroToThreeHundredKmhOneFootRollout", typeof(Properties.Resources))]
    ZeroToThreeHundredKmhOneFootRollout = 7,

    /// <summary>
    /// 60-0km/h.
    /// </summary>
    [LocalizableDescription("SixtyToZeroKmh", typeof(Properties.Resources))]
    SixtyToZeroKmh = 8,

    /// <summary>
    /// 100-0km/h.
    /// </summary>
    [LocalizableDescription("OneHundredToZeroKmh", typeof(Properties.Resources))]
    OneHundredToZeroKmh = 9,

    /// <summary>
    /// Eighth of a mile.
    /// </summary>
    [LocalizableDescription("EigthOfAMile", typeof(Properties.Resources))]
    EigthOfAMile = 10,

    /// <summary>
    /// Fourth of a mile.
    /// </summary>
    [LocalizableDescription("QuarterOfAMile", typeof(Properties.Resources))]
    QuarterOfAMile = 11,

    /// <summary>
    /// Eighth of a mile and one foot roll out.
    /// </summary>
    [LocalizableDescription("EigthOfAMileOneFootRollout", typeof(Properties.Resources))]
    EigthOfAMileOneFootRollout = 12,

    /// <summary>
    /// Fourth of a mile and one foot roll out.
    /// </summary>
    [LocalizableDescription("QuarterOfAMileOneFootRollout", typeof(Properties.Resources))]
    QuarterOfAMileOneFootRollout = 13,

    /// <summary>
    /// Maximum speed.
    /// </summary>
    [LocalizableDescription("VMax", typeof(Properties.Resources))]
    VMax = 14
  }

  /// <summary>
  /// Indicates the method for the range to display.
  /// </summary>
  public enum RangeDisplayType
  {
    /// <summary>
    /// Image fill.
    /// </summary>
    [LocalizableDescription("Image", typeof(Properties.Resources))]
    Image = 0,

    /// <summary>
    /// Text display.
    /// </summary>
    [LocalizableDescription("Text", typeof(Properties.Resources))]
    Text = 1
  }

  /// <summary>
  /// Indicates the direction of rotation.
  /// </summary>
  public enum RotationType
  {
    /// <summary>
    /// Clockwise.
    /// </summary>
    [LocalizableDescription("Clockwise", typeof(Properties.Resources))]
    Clockwise = 0,

    /// <summary>
    /// Anticlockwise.
    /// </summary>
    [LocalizableDescription("AntiClockwise", typeof(Properties.Resources))]
    AntiClockwise = 1
  }

  /// <summary>
  /// Indicates the shape of the performance test indicator.
  /// </summary>
  public enum ShapeType
  {
    /// <summary>
    /// Rectangle.
    /// </summary>
    [LocalizableDescription("Rectangle", typeof(Properties.Resources))]
    Rectangle = 0,

    /// <summary>
    /// Ellipse.
    /// </summary>
    [LocalizableDescription("Ellipse", typeof(Properties.Resources))]
    Ellipse = 1,

    /// <summary>
    /// Semicircle.
    /// </summary>
    [LocalizableDescription("Semicircle", typeof(Properties.Resources))]
    Semicircle = 2,

    /// <summary>
    /// Line.
    /// </summary>
    [LocalizableDescription("Line", typeof(Properties.Resources))]
    Line = 3,

    /// <summary>
    /// Triangle.
    /// </summary>
    [LocalizableDescription("Triangle", typeof(Properties.Resources))]
    Triangle = 4
  }

  /// <summary>
  /// Indicates the way the text should be aligned.
  /// </summary>
  public enum TextAlignmentType
  {
    /// <summary>
    /// Left.
    /// </summary>
    [LocalizableDescription("Left", typeof(Properties.Resources))]
    Left = 0,

    /// <summary>
    /// Right.
    /// </summary>
    [LocalizableDescription("Right", typeof(Properties.Resources))]
    Right = 1
  }

  /// <summary>
  /// Indicates time format type.
  /// </summary>
  public enum TimeFormatType
  {
    /// <summary>
    /// hh:mm:ss format.
    /// </summary>
    [LocalizableDescription("hhmmss", typeof(Properties.Resources))]
    HoursMinutesSeconds = 0,

    /// <summary>
    /// hh:mm format.
    /// </summary>
    [LocalizableDescription("hhmm", typeof(Properties.Resources))]
    HoursMinutes = 1,

    /// <summary>
    /// mm:ss format.
    /// </summary>
    [LocalizableDescription("mmss", typeof(Properties.Resources))]
    MinutesSeconds = 2,

    /// <summary>
    /// ss.xxx format.
    /// </summary>
    [LocalizableDescription("ss", typeof(Properties.Resources))]
    Seconds = 3
  }
}
