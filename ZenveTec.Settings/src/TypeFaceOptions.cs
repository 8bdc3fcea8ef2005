using System;
using System.Windows.Media;
using Racelogic.Utilities.Win;
using System.Diagnostics.CodeAnalysis;

namespace ZenveTec.Settings
{
  /// <summary>
  /// Font settings for an overlay; each setter also updates the matching static default, so the
  /// last values set become the defaults for later instances.
  /// </summary>
  public class TypeFaceOptions : BasePropertyChanged
  {
    public static Color DefaultColour = Colors.Black;

    /// <summary>
    /// If this family is not installed, the constructor taking a font cannot change it, because
    /// only installed families are accepted.
    /// </summary>
    internal static FontFamily DefaultFont = new FontFamily("Eurostar");

    internal static bool DefaultIsBold = false;

    internal static bool DefaultIsItalic = false;

    internal static bool DefaultIsMonospaced = true;

    internal static int DefaultSizeOfFont = 32;

    private Color colour = DefaultColour;

    private FontFamily font = DefaultFont;

    private bool isBold = DefaultIsBold;

    private bool isItalic = DefaultIsItalic;

    private int sizeOfFont = DefaultSizeOfFont;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the TypeFaceOptions class using system default values
    /// </summary>
    public TypeFaceOptions()
    {
    }

   public TypeFaceOptions(FontFamily font, int size)
   {
     // A font not in the installed list is ignored and the default font kept.
     if(SystemFonts.AvailableFonts.Contains(font))
     {
       this.font = font;
     }
     // Sizes below the minimum of 6 keep the default size, e.g. 4 gives 32 if nothing else changed
     // the default.
     if (size >= MinimumSize)
     {
       this.sizeOfFont = size;
     }
   }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets or sets the Font colour
    /// </summary>
    public virtual Color Colour
    {
      get
      {
        return colour;
      }
      set
      {
        this.colour = value;
        DefaultColour = value;
      }
    }

    /// <summary>
    /// Gets or sets the font family
    /// </summary>
    public virtual FontFamily Font
    {
      get
      {
        return this.font;
      }
      set
      {
        this.font = value;
        DefaultFont = value;
      }
    }

    /// <summary>
    /// Gets or sets the Font boldness
    /// </summary>
    public virtual bool IsBold
    {
      get
      {
        return this.isBold;
      }
      set
      {
        this.isBold = value;
        DefaultIsBold = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the fonts are italic
    /// </summary>
    public virtual bool IsItalic
    {
      get
      {
        return this.isItalic;
      }
      set
      {
        this.isItalic = value;
        DefaultIsItalic = value;
      }
    }

    /// <summary>
    /// Always true, regardless of DefaultIsMonospaced.
    /// </summary>
    public virtual bool IsMonospaced
    {
      get
      {
        return true;
      }
    }
  
    /// <summary>
    /// Gets the Minimum allowed size of the font
    /// </summary>
    public int MinimumSize
    {
      get
      {
        return 6;
      }
    }

    /// <summary>
    /// Gets or sets the Size of the font in points
    /// </summary>
    public virtual int Size
    {
      get
      {
        return this.sizeOfFont;
      }
      set
      {
        // The setter applies no minimum-size check, unlike the constructor.
        this.sizeOfFont = value;
        DefaultSizeOfFont = value;
      }
    }
  #endregion Properties
  }
}
