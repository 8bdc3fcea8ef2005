using System.Linq;
using System.Windows.Media;

namespace ZenveTec.Settings
{
  /// <summary>
  /// Process-wide defaults for new shape overlay elements; changing a field affects every later
  /// element.
  /// </summary>
  public static class ShapeElementDefaults
  {
  #region Public Fields

    /// <summary>
    /// Angle of rotation type
    /// </summary>
    public static AngleOfRotationType AngleOfRotation = AngleOfRotationType.ZeroDegrees;

    /// <summary>
    /// Colour
    /// </summary>
    public static Color Colour = Colors.White;

    /// <summary>
    /// Corner radius taken from Line Thickness
    /// </summary>
    public static int CornerRadius = 0;

    /// <summary>
    /// Is filled element
    /// </summary>
    public static bool IsFilled = true;
    
    /// <summary>
    /// Line direction type
    /// </summary>
    public static FillDirectionType LineDirection = FillDirectionType.LeftToRight;

    /// <summary>
    /// Line thickness
    /// </summary>
    public static int LineThickness = 5;

    /// <summary>
    /// Shape type
    /// </summary>
    public static ShapeType Shape = ShapeType.Line;

  #endregion Public Fields
  }
}
