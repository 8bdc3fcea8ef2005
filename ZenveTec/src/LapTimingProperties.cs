/*
 * Holds lap timing settings for data binding, passing them to the base settings so that each edit
 * sets HasChanged, and keeps them in step with the scene canvas, view and product held in
 * application resources. Split points are loaded, cleared and saved through three commands, and
 * they decide whether a split may serve as a second start line. Showing the track adds, selects or
 * deletes the scene's track element and announces the lap timing mode through the messenger.
 * Construction, and each product change message, recompute the multiple start/finish permission
 * and then call Reset, which restores defaults and waits for the lap timing view before showing
 * the track.
 */
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Core.Win;
using Racelogic.DataSource;
using Racelogic.FileRoutines.Win;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ZenveTec
{
  public class LapTimingProperties
    : ZenveTec.Settings.LapTimingSettings,
      IRecipient<ZenveTec.Settings.ProductTypeChangedMessage>
  {
    /// <summary>
    /// Stored auto-detect flag, which AutoDetectSplits reports only while the scene has no user
    /// track.
    /// </summary>
    private bool autoDetect = true;
    private bool hasChanged;
    private bool showTrack;
    /// <summary>
    /// Backing flag for CanUseSplitAsSecondStartLine_Bravarex, which also needs a SplitTime split
    /// to exist.
    /// </summary>
    private bool canUseSplitAsSecondStartLine_Bravarex;

    public LapTimingProperties()
    {
      this.ViewPropertiesPropertyChangedSubscribed = false;
      this.SplitsList = new List<SplitPoint>();
      this.AddSplits = new RacelogicCommand(new Racelogic.Core.RacelogicCommand.ICommandOnExecute(this.ExecuteAddSplits), new Racelogic.Core.RacelogicCommand.ICommandOnCanExecute(this.CanAddSplits));
      this.ClearSplits = new RacelogicCommand(new Racelogic.Core.RacelogicCommand.ICommandOnExecute(this.ExecuteClearSplits), new Racelogic.Core.RacelogicCommand.ICommandOnCanExecute(this.CanClearSplits));
      this.SaveSplits = new RacelogicCommand(new Racelogic.Core.RacelogicCommand.ICommandOnExecute(this.ExecuteSaveSplits), new Racelogic.Core.RacelogicCommand.ICommandOnCanExecute(this.CanSaveSplits));
      this.canUseSplitAsSecondStartLine_Bravarex = true;
      // Outside the designer this ends in Reset, so a new instance starts with default settings, a
      // ViewProperties subscription and HasChanged cleared.
      this.SetCanUseMultipleStartFinishLines_LansaLia();
    }

    public override bool UseMultipleStartFinishLines
    {
      // Without the permission this reads false whatever the base stores, and the setter ignores
      // writes.
      get => !this.CanUseMultipleStartFinishLines_LansaLia ? false : base.UseMultipleStartFinishLines;
      set
      {
        if (!this.CanUseMultipleStartFinishLines_LansaLia)
          return;
        base.UseMultipleStartFinishLines = value;
        this.HasChanged = true;
      }
    }

    public override bool UseSplitAsSecondStartLine
    {
      // Available only when the field allows it and at least one SplitTime split exists.
      get => !this.CanUseSplitAsSecondStartLine_Bravarex ? false : base.UseSplitAsSecondStartLine;
      set
      {
        if (!this.CanUseSplitAsSecondStartLine_Bravarex)
          return;
        base.UseSplitAsSecondStartLine = value;
        this.RaisePropertyChanged(nameof (UseSplitAsSecondStartLine));
        this.HasChanged = true;
        // First throws if no SplitTime split exists; the guard above ensures at least one does.
        this.SecondStartLine = value ? this.Splits.First<SplitPoint>(s => s.Type == SplitType.SplitTime) : null;
        WeakReferenceMessenger.Default.Send<LapTimingPropertyChangedMessage>(LapTimingPropertyChangedMessage.Create(nameof (UseSplitAsSecondStartLine)));
      }
    }

    public override SplitPoint SecondStartLine
    {
      // Reads null while no split is used as second start line, even if the base still holds one.
      get => !this.UseSplitAsSecondStartLine ? null : base.SecondStartLine;
      set
      {
        // Writes null instead of the value when the split option is off, so
        // UseSplitAsSecondStartLine must be set first.
        base.SecondStartLine = this.UseSplitAsSecondStartLine ? value : null;
        this.RaisePropertyChanged(nameof (SecondStartLine));
        this.HasChanged = true;
      }
    }

    public ICommand AddSplits { get; private set; }

    public bool AutoDetectSplits
    {
      get
      {
        // A user track in the scene makes this read false, while the stored flag is kept for when
        // the track is no longer a user track.
        Element element = ((SceneCanvas) Application.Current.Resources["SceneCanvas"]).AvailableElements.FirstOrDefault<Element>(e => e.ElementType == Settings.ElementType.Track);
        return element != null && ((TrackElement) element).IsUserTrack ? false : this.autoDetect;
      }
      set
      {
        this.autoDetect = value;
        this.RaisePropertyChanged(nameof (AutoDetectSplits));
        this.HasChanged = true;
        // Turning auto-detection on forces start-only and multiple start/finish lines off; the
        // second write is ignored without the permission.
        if (!value)
          return;
        this.IsStartFinishStartOnly = false;
        this.UseMultipleStartFinishLines = false;
      }
    }

    public bool CanUseMultipleStartFinishLines_LansaLia { get; private set; }

    public bool CanUseSplitAsSecondStartLine_Bravarex
    {
      get
      {
        // Example: the flag is true but only StartFinish splits are loaded, so this gives false.
        return this.canUseSplitAsSecondStartLine_Bravarex && this.SplitsAreDefined;
      }
      private set => this.canUseSplitAsSecondStartLine_Bravarex = value;
    }

    public ICommand ClearSplits { get; private set; }

    public bool HasChanged { get => this.hasChanged; private set => this.hasChanged = value; }

    public override double GateWidthMetres
    {
      get => base.GateWidthMetres;
      set
      {
        base.GateWidthMetres = value;
        this.HasChanged = true;
      }
    }

    public override int IgnoreFinishLineCount
    {
      get => base.IgnoreFinishLineCount;
      set
      {
        base.IgnoreFinishLineCount = value;
        this.HasChanged = true;
      }
    }

    public override int IgnoreStartLineCount
    {
      get => base.IgnoreStartLineCount;
      set
      {
        base.IgnoreStartLineCount = value;
        this.HasChanged = true;
      }
    }

    public override bool IsStartFinishStartOnly
    {
      get => base.IsStartFinishStartOnly;
      set
      {
        base.IsStartFinishStartOnly = value;
        this.HasChanged = true;
      }
    }

    public ICommand SaveSplits { get; private set; }

    public override bool ShowTrack
    {
      get => this.showTrack;
      set
      {
        this.showTrack = value;
        this.RaisePropertyChanged("ShowTrack");
        // In the designer only the field and the notification change; the scene and HasChanged are
        // left alone.
        if ((bool) DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof (DependencyObject)).DefaultValue)
          return;
        SceneCanvas sceneCanvas = (SceneCanvas) Application.Current.Resources["SceneCanvas"];
        Element element = sceneCanvas == null || sceneCanvas.AvailableElements == null ? null : sceneCanvas.AvailableElements.FirstOrDefault<Element>(e => e.ElementType == Settings.ElementType.Track);
        if (value)
        {
          // With no track yet, the library creates one, and the last element in AvailableElements
          // is taken to be it, so that its IsUserTrack changes refresh AutoDetectSplits.
          if (element == null)
          {
            ((SavedLibrary) Application.Current.Resources["Library"]).Track.NewElement.Execute(null);
            ((SceneCanvas) Application.Current.Resources["SceneCanvas"]).AvailableElements[((SceneCanvas) Application.Current.Resources["SceneCanvas"]).AvailableElements.Count - 1].PropertyChanged += this.LapTimingProperties_PropertyChanged;
          }
          else
            ((SceneCanvas) Application.Current.Resources["SceneCanvas"]).SelectedElement = element;
          // The mode message carries the selected track's AutoDetect value; the hide branch sends
          // null instead.
          WeakReferenceMessenger.Default.Send<ZenveTec.Settings.Messages.LapTimingModeChangedMessage>(ZenveTec.Settings.Messages.LapTimingModeChangedMessage.Create(new bool?(((TrackElement) ((SceneCanvas) Application.Current.Resources["SceneCanvas"]).GetSelectedElement()).AutoDetect)));
        }
        else if (element != null)
        {
          // The handler is removed before deletion so that the deleted element stops refreshing
          // AutoDetectSplits.
          element.PropertyChanged -= this.LapTimingProperties_PropertyChanged;
          element.IsSelected = false;
          element.DeleteElement.Execute(true);
          WeakReferenceMessenger.Default.Send<ZenveTec.Settings.Messages.LapTimingModeChangedMessage>(ZenveTec.Settings.Messages.LapTimingModeChangedMessage.Create(new bool?()));
        }
        this.HasChanged = true;
      }
    }

    /// <summary>
    /// True while ViewPropertiesPropertyChanged is attached, so repeated Reset calls attach it only
    /// once.
    /// </summary>
    private bool ViewPropertiesPropertyChangedSubscribed { get; set; }

    internal void ClearHasChanged() => this.HasChanged = false;

    internal void Reset()
    {
      // Splits are cleared first, so the later UseSplitAsSecondStartLine write returns early when
      // no SplitTime split remains.
      this.ClearSplits.Execute(null);
      this.GateWidthMetres = Settings.LapTimingSettings.DefaultGateWidthMetres;
      this.IgnoreFinishLineCount = 0;
      this.IgnoreStartLineCount = 0;
      this.AutoDetectSplits = true;
      // Removes any track element; the track is shown again when the lap timing view next becomes
      // active.
      this.ShowTrack = false;
      this.UseMultipleStartFinishLines = false;
      this.UseSplitAsSecondStartLine = false;
      this.IsStartFinishStartOnly = false;
      if (!this.ViewPropertiesPropertyChangedSubscribed)
      {
        this.ViewPropertiesPropertyChangedSubscribed = true;
        ((ViewProperties) Application.Current.Resources["ViewProperties"]).PropertyChanged += this.ViewPropertiesPropertyChanged;
      }
      WeakReferenceMessenger.Default.Send<ZenveTec.Settings.Messages.LapTimingModeChangedMessage>(ZenveTec.Settings.Messages.LapTimingModeChangedMessage.Create(new bool?()));
      // Each setter above marks the settings changed, so the flag is cleared last and a freshly
      // reset instance reads as unchanged.
      this.ClearHasChanged();
    }

    internal void SetSplits(List<SplitPoint> splits)
    {
      // Empty file name; the list is taken as if it were loaded from a file, except that the
      // choice of a split as second start line (read with a scene) is kept.
      bool useSplitAsSecondStartLine = this.UseSplitAsSecondStartLine;
      this.SplitFileLoaded(new Racelogic.FileRoutines.SplitFile.LoadCompleteEventArgs(splits, ""));
      // The saved choice is ignored if the new splits contain no SplitTime split.
      this.UseSplitAsSecondStartLine = useSplitAsSecondStartLine;
    }

    private bool CanAddSplits(object param) => true;

    /// <summary>
    /// Clear and Save need at least one split; InvalidateRequerySuggested after a load or clear
    /// makes WPF check these again.
    /// </summary>
    private bool CanClearSplits(object param) => this.SplitsList.Count > 0;

    private bool CanSaveSplits(object param) => this.SplitsList.Count > 0;

    private void ExecuteAddSplits(object param)
    {
      // SplitFile.Load reports its result through SplitFileLoaded.
      SplitFile.Load(this.SplitFileLoaded);
    }

    private void ExecuteClearSplits(object param)
    {
      this.SplitsList.Clear();
      this.RaisePropertyChanged("Splits");
      CommandManager.InvalidateRequerySuggested();
    }

    private void ExecuteSaveSplits(object param) => SplitFile.Save(this.SplitsList);

    private void LapTimingProperties_PropertyChanged(
      object sender,
      PropertyChangedEventArgs e)
    {
      // Only IsUserTrack matters, since it decides what AutoDetectSplits reports.
      if (!string.Equals(e.PropertyName, "IsUserTrack"))
        return;
      this.RaisePropertyChanged("AutoDetectSplits");
    }

    private void SplitFileLoaded(Racelogic.FileRoutines.SplitFile.LoadCompleteEventArgs e)
    {
      // A null split list leaves the current splits and flags untouched.
      if (e.SplitPoints == null)
        return;
      // The List constructor copies the points, so later changes to the loaded collection do not
      // reach these settings.
      this.SplitsList = new List<SplitPoint>(e.SplitPoints);
      this.RaisePropertyChanged("Splits");
      this.RaisePropertyChanged("CanUseSplitAsSecondStartLine_Bravarex");
      // A new split set drops any second start line choice, which also clears SecondStartLine when
      // the setter is allowed to run.
      this.UseSplitAsSecondStartLine = false;
      CommandManager.InvalidateRequerySuggested();
      this.HasChanged = true;
    }

    private bool SplitsAreDefined
    {
      get
      {
        // Counts SplitTime splits; for example StartFinish, SplitTime, SplitTime gives 2, so the
        // result is true.
        return this.Splits.Sum<SplitPoint>(s => s.Type == SplitType.SplitTime ? 1 : 0) > 0;
      }
    }

    private void ViewPropertiesPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Acts once: the first switch to the lap timing view unhooks this handler and shows the
      // track.
      if (!string.Equals(e.PropertyName, "ActiveView") || ((ViewProperties) Application.Current.Resources["ViewProperties"]).ActiveView != ViewType.LapTiming)
        return;
      ((ViewProperties) Application.Current.Resources["ViewProperties"]).PropertyChanged -= this.ViewPropertiesPropertyChanged;
      this.ViewPropertiesPropertyChangedSubscribed = false;
      this.ShowTrack = true;
    }

    public void Receive(Settings.ProductTypeChangedMessage message)
    {
      // A product change recomputes the permission and, outside the designer, resets all lap
      // timing settings.
      this.SetCanUseMultipleStartFinishLines_LansaLia();
    }

    private void SetCanUseMultipleStartFinishLines_LansaLia()
    {
      // Allowed only for the HD2 product when the given function is registered.
      this.CanUseMultipleStartFinishLines_LansaLia = UserSettings.SelectedProduct == Settings.ProductType.HD2 && RegisteredFunctions.IsRegistered((Racelogic.Permissions.RegisteredFunction) 51);
      this.RaisePropertyChanged("CanUseMultipleStartFinishLines_LansaLia");
      if ((bool) DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof (DependencyObject)).DefaultValue)
        return;
      this.Reset();
    }
  }
}
