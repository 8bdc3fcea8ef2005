namespace ZenveTec.Settings
{
  using System.Linq;
  using System;

  /// <summary>
  /// Class to define the enum based extension methods
  /// </summary>
  public static class EnumExtensions
  {
    /// <summary>
    /// Gets the do not display value
    /// </summary>
    /// <param name="value">Object to query</param>
    /// <returns>True if it has a display attribute and the do not display is flagged</returns>
    public static bool DoNotDisplay(this Object value)
    {
      // With no DisplayTypeAttribute the value is shown.
      return value.GetAttribute<DisplayTypeAttribute>() != null ? value.GetAttribute<DisplayTypeAttribute>().DoNotDisplay : false;
    }

    /// <summary>
    /// Gets the numeric representation of an enum
    /// </summary>
    /// <param name="value">Object to query</param>
    /// <returns>True if the enum is numeric based</returns>
    public static bool IsNumericValue(this Object value)
    {
      return value.GetAttribute<DisplayTypeAttribute>() != null ? value.GetAttribute<DisplayTypeAttribute>().IsNumericValue : false;
    }

    /// <summary>
    /// Query the object for a permission file requirement
    /// </summary>
    /// <param name="value">Object to query</param>
    /// <returns>True if the permission file is required</returns>
    public static bool RequiresPermissionFile(this Object value)
    {
      return value.GetAttribute<DisplayTypeAttribute>() != null ? value.GetAttribute<DisplayTypeAttribute>().RequiresPermissionFile : false;
    }

    /// <summary>
    /// Query the object for a permission file required functionality
    /// </summary>
    /// <param name="value">Object to query</param>
    /// <param name="supportedFunctions">Supported functions</param>
    /// <returns>True if the required permission is available</returns>
    public static bool RequiredPermissionAvailable(this Object value, int[] supportedFunctions)
    {
      // Values without the attribute, or with no required function, are always available.
      DisplayTypeAttribute attribute = value.GetAttribute<DisplayTypeAttribute>();

      if (attribute != null)
      {
        if (attribute.RequiresPermissionFile)
        {
          // A null list means no licensed functions, so any value that needs one is unavailable.
          if (supportedFunctions == null)
            return false;
          else
            return supportedFunctions.Contains((int)attribute.RequiredFunction);
        }
        else
          return true;
      }
      else
        return true;
    }

    /// <summary>
    /// Retrieves the attribute from the object
    /// </summary>
    /// <typeparam name="T">Type of attribute</typeparam>
    /// <param name="value">Object to query</param>
    /// <returns>The attribute if it is on the object</returns>
    public static T GetAttribute<T>(this Object value) where T : Attribute
    {
      // Looks up the field whose name matches ToString(); combined flag values or non-enum objects
      // find no member and return null.
      var member = value.GetType().GetMember(value.ToString()).FirstOrDefault();
      
      if (member != null)
      {
        // Attributes inherited from base members are ignored.
        return (T)member.GetCustomAttributes(typeof(T), false).FirstOrDefault();
      }

      return null;
    }
  }
}
