/*
 * Holds a busy flag and a busy message for binding. Only code in the same assembly can set them,
 * and each setter raises a change notification through RaisePropertyChangedOnUI.
 */
using Racelogic.Utilities.Win;

namespace ZenveTec
{
  public class BusyIndicator : BasePropertyChanged
  {
    #region Private Fields
    private string busyText;
    private bool isBusy;
    #endregion Private Fields

    #region Public Properties
    /// <summary>
    /// Gets the Busy text
    /// </summary>
    public string BusyText
    {
      get
      {
        return this.busyText;
      }

      internal set
      {
        this.busyText = value;
        this.RaisePropertyChangedOnUI("BusyText");
      }
    }

    /// <summary>
    /// Gets the Busy status
    /// </summary>
    public bool IsBusy
    {
      get
      {
        return this.isBusy;
      }

      internal set
      {
        this.isBusy = value;
        this.RaisePropertyChangedOnUI("IsBusy");
        // Turning the flag off also clears the text, which raises a second notification for
        // BusyText, so an old message is not left behind.
        if (!value)
        {
          this.BusyText = null;
        }
      }
    }
    #endregion Public Properties
  }
}
