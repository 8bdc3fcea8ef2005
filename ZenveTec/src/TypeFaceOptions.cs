/*
 * Font settings for one parameter, holding the owning ParameterProperties through a weak reference
 * so that they do not keep it alive. Each setter writes to the base and, only when the value
 * differs, raises a change notification and sets HasChanged. The italic and monospaced readings
 * depend on the owner's parameter source and on LabelText.
 */
using System;
using System.Windows.Media;

namespace ZenveTec;

public class TypeFaceOptions : Settings.TypeFaceOptions
{
  internal TypeFaceOptions(ParameterProperties parameter)
  {
    this.Parameter = new WeakReference(parameter);
  }

  internal TypeFaceOptions(ParameterProperties parameter, FontFamily font, int size) : base(font, size)
  {
    this.Parameter = new WeakReference(parameter);
  }

  public override Color Colour
  {
    get => base.Colour;
    set
    {
      if (value != base.Colour)
      {
        base.Colour = value;
        this.RaisePropertyChanged(nameof (Colour));
        this.HasChanged = true;
      }
    }
  }

  public override FontFamily Font
  {
    get => base.Font;
    set
    {
      // This is a reference comparison, so a different FontFamily instance counts as a change even
      // when it names the same family.
      if ((object) value != (object) base.Font)
      {
        base.Font = value;
        this.RaisePropertyChanged(nameof (Font));
        this.HasChanged = true;
      }
    }
  }

  public bool HasChanged { get; private set; }

  public override bool IsBold
  {
    get => base.IsBold;
    set
    {
      if (value != base.IsBold)
      {
        base.IsBold = value;
        this.RaisePropertyChanged(nameof (IsBold));
        this.HasChanged = true;
      }
    }
  }

  public override bool IsItalic
  {
    // Italic is reported only for labels (no source), while the stored flag is kept for when the
    // source becomes None again.
    get => base.IsItalic && ((ParameterProperties) this.Parameter.Target).ParameterSource == Settings.ParameterSourceType.None;
    set
    {
      if (value != base.IsItalic)
      {
        base.IsItalic = value;
        this.RaisePropertyChanged(nameof (IsItalic));
        this.HasChanged = true;
      }
    }
  }

  public override bool IsMonospaced
  {
    // Monospaced for any data source, and for a label only when it has no label
    // text.
    get => ((ParameterProperties) this.Parameter.Target).ParameterSource != Settings.ParameterSourceType.None || string.IsNullOrWhiteSpace(this.LabelText);
  }

  public override int Size
  {
    get => base.Size;
    set
    {
      if (value != base.Size)
      {
        base.Size = value;
        this.HasChanged = true;
        this.RaisePropertyChanged(nameof (Size));
      }
    }
  }
  private WeakReference Parameter { get; set; }

  internal string LabelText { get; set; }

  internal void ClearHasChanged() => this.HasChanged = false;

  public TypeFaceOptions Clone()
  {
    // Values are copied through the setters, so the copy's HasChanged is set for any value that
    // differs from its defaults. The copy also gets the reported IsItalic, which is false whenever
    // the parameter has a source, rather than the stored flag.
    return new TypeFaceOptions((ParameterProperties) this.Parameter.Target)
    {
      Font = this.Font,
      Size = this.Size,
      IsBold = this.IsBold,
      IsItalic = this.IsItalic,
      Colour = this.Colour
    };
  }
}
