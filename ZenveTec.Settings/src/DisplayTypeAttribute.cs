using System;

namespace ZenveTec.Settings
{
  using Racelogic.Permissions;

  /// <summary>
  /// Class used to queury enum display attributes
  /// </summary>
  [AttributeUsage(AttributeTargets.Field)]
  public class DisplayTypeAttribute : Attribute
  {
    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether the attribute is a numeric value
    /// </summary>
    public bool IsNumericValue { get; set; }

    /// <summary>
    /// Gets a value indicating whether a permission file is required
    /// </summary>
    public bool RequiresPermissionFile
    {
      // The default RegisteredFunction value means no permission is needed.
      get { return this.RequiredFunction != default(RegisteredFunction); }
    }

    /// <summary>
    /// Gets or sets the function required to enable the attribute
    /// </summary>
    public RegisteredFunction RequiredFunction { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this should be shown on the display or not.
    /// </summary>
    public bool DoNotDisplay { get; set; }

    #endregion
  }
}
