using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace ZenveTec.Settings
{
  /// <summary>
  /// Installed font families sorted by name once, when the class is first used.
  /// </summary>
  public static class SystemFonts
  {
  #region Properties

    /// <summary>
    /// Gets a list of all available fonts installed on the computer
    /// </summary>
    public static ReadOnlyCollection<FontFamily> AvailableFonts { get; private set; }

  #endregion Properties

  #region Constructors

    /// <summary>
    /// Initializes static members of the <see cref="SystemFonts" /> class.
    /// </summary>
    static SystemFonts()
    {
      var fontFamilies = new List<FontFamily>();

      foreach (var fontFamily in Fonts.SystemFontFamilies)
      {
        fontFamilies.Add(fontFamily);
      }

      fontFamilies.Sort(new Comparison<FontFamily>(
          (font1, font2) => string.Compare(font1.ToString(), font2.ToString())));
      SystemFonts.AvailableFonts = new ReadOnlyCollection<FontFamily>(fontFamilies);
    }

  #endregion Constructors
  }
}
