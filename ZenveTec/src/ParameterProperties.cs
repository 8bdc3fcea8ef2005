using Racelogic.Core;
using Racelogic.DataSource;
using Racelogic.Permissions;
using Racelogic.Utilities.Win;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using static System.Windows.Application;
using System.Xml;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec
{
  /// <summary>
  /// Encapsulation of the parameter properties of the scene elements.
  /// </summary>
  public class ParameterProperties : BasePropertyChanged, IParameterProperties
  {
    #region Default Static Variables

    /// <summary>
    /// Gets or sets default display of acceleration units.
    /// </summary>
    internal static AccelerationUnit DefaultAccelerationUnits;

    /// <summary>
    /// Gets or sets default display units of distance.
    /// </summary>
    internal static DistanceUnit DefaultDistanceUnits;

    /// <summary>
    /// Gets or sets default display of Performance Test display.
    /// </summary>
    private static PerformanceTestDisplayType DefaultPerformanceTestDisplay;

    /// <summary>
    /// Gets or sets default display units of speed.
    /// </summary>
    internal static SpeedUnit DefaultSpeedUnits;

    #endregion Default Static Variables

    #region Member Variables

    private AccelerationUnit accelerationUnits = DefaultAccelerationUnits;
    private DistanceUnit distanceUnits = DefaultDistanceUnits;
    private bool hasChanged;
    private object parameter = GpsParameterSourceType.Speed;
    private ParameterSourceType parameterSource = ParameterSourceType.Gnss;
    private PerformanceTestDisplayType performanceTestDisplay = DefaultPerformanceTestDisplay;
    private SpeedUnit speedUnits = DefaultSpeedUnits;

    #endregion Member Variables

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the ParameterProperties class.
    /// </summary>
    /// <param name="elementType"> Type of parameter element. </param>
    internal ParameterProperties(ElementType elementType)
    {
      ElementType = elementType;
      GetAvailableParameterSources();
      HasChanged = false;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether display units of acceleration.
    /// </summary>
    /// <value> <see cref="AccelerationUnit" /> . </value>
    public AccelerationUnit AccelerationUnits
    {
      get
      {
        return accelerationUnits;
      }

      set
      {
        SetProperty(ref accelerationUnits, value);
        // The chosen unit also becomes the static default, so elements created afterwards start
        // with the last unit chosen in any element.
        DefaultAccelerationUnits = value;
      }
    }

    /// <summary>
    /// Gets available geo fencing parameter sources for the Parameter Properties user element control.
    /// </summary>
    /// <value>A readonly collection of <see cref="string"/> indicating the available geo fencing parameter sources for the Parameter Properties user element control.</value>
    public ReadOnlyCollection<string> AvailableGeoFencingParameterSource { get; private set; }

    /// <summary>
    /// Gets available GPS parameter sources for the Parameter Properties user element control.
    /// </summary>
    /// <value> Collection of <see cref="GpsParameterSourceType" /> . </value>
    public ReadOnlyCollection<GpsParameterSourceType> AvailableGpsParameterSource { get; private set; }

    /// <summary>
    /// Gets available lap timing sources for the Parameter Properties user element control.
    /// </summary>
    /// <value> Collection of <see cref="LapTimingParameterSourceType" /> . </value>
    public ReadOnlyCollection<LapTimingParameterSourceType> AvailableLapTimingSource { get; private set; }

    /// <summary>
    /// Gets available OLED parameter sources for the Parameter Properties user element control.
    /// </summary>
    /// <value> Collection of <see cref="OledParameterSourceType" /> . </value>
    public ReadOnlyCollection<OledParameterSourceType> AvailableOledParameterSource { get; private set; }

    /// <summary>
    /// Gets available parameter sources for the Parameter Properties user element control.
    /// </summary>
    /// <value> Collection of <see cref="ParameterSourceType" /> . </value>
    public ReadOnlyCollection<ParameterSourceType> AvailableParameterSource { get; private set; }

    /// <summary>
    /// Gets available Static Information sources for the Parameter Properties user element control.
    /// </summary>
    /// <value> Collection of <see cref="StaticInformationParameterSourceType" /> . </value>
    public ReadOnlyCollection<StaticInformationParameterSourceType> AvailableStaticInformation { get; private set; }

    /// <summary>
    /// Gets available system information parameter sources for the Parameter Properties user element control.
    /// </summary>
    /// <value> Collection of <see cref="SystemInformationParameterSourceType" /> . </value>
    public ReadOnlyCollection<SystemInformationParameterSourceType> AvailableSystemInformation { get; private set; }

    /// <summary>
    /// Gets Available HRM parameters for Heart Rate measurements.
    /// </summary>
    public ReadOnlyCollection<HeartRateMonitorParameterSourceType> AvailableHrmParameters { get; private set; }

    /// <summary>
    /// Gets Available HD-Lite parameters for measuring events.
    /// </summary>
    public ReadOnlyCollection<HdLiteParameterSourceType> AvailableHdLiteParameters { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether display units of distance.
    /// </summary>
    /// <value> <see cref="DistanceUnit" /> . </value>
    public DistanceUnit DistanceUnits
    {
      get
      {
        return distanceUnits;
      }

      set
      {
        SetProperty(ref distanceUnits, value);
        DefaultDistanceUnits = value;
        // SetProperty already sets HasChanged when the value differs; this line also marks a
        // change when the same unit is picked again.
        HasChanged = true;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether parameter properties has changed.
    /// </summary>
    /// <value> true if has changed; otherwise, false. </value>
    public bool HasChanged
    {
      get
      {
        // Image elements never report a change, whatever the stored flag holds.
        return ElementType != ElementType.Image && hasChanged;
      }

      set
      {
        // Setting the flag is ignored while a scene is loading, so values restored from a file do
        // not mark the element as modified; clearing is always allowed.
        if (value && ((SceneCanvas)Current.Resources["SceneCanvas"]).IsLoadingScene)
          return;

        hasChanged = value;
      }
    }

    /// <summary>
    /// Gets error message received when verifying the Parameter Properties are valid.
    /// </summary>
    /// <value> Error message. </value>
    public string ErrorMessage { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the parameter in Parameter Source is OK to save.
    /// </summary>
    public bool IsOkToSave
    {
      get
      {
        // The getter resets ErrorMessage on every read, so the message always describes the most
        // recent check only.
        ErrorMessage = "";

        var ok = (Parameter != null) && AvailableParameterSource.Contains(ParameterSource);

        if (ok)
        {
          if (ParameterSource == ParameterSourceType.PerformanceTest)
          {
            var pt = Parameter as PerformanceTest;
            ok = pt is not null && pt.InUse;
            if (!ok)
              ErrorMessage = Resources.PerformanceTestError;
          }
          else if (ParameterSource == ParameterSourceType.GeoFencing)
          {
            var
              geoFenceParameter = Parameter as string;
            ok = !String.IsNullOrEmpty(geoFenceParameter) && AvailableGeoFencingParameterSource.Contains(geoFenceParameter);
            if (!ok)
              ErrorMessage = Resources.GeoFencingError;
          }
          else if (ParameterSource == ParameterSourceType.Can)
          {
            // The cast to CanSignal throws if Parameter holds another type; the ParameterSource
            // setter only ever assigns a CanSignal or null here, and null was already rejected
            // above.
            if (((CanSettings)Current.Resources["CanSettings"]).Signals.Contains(((CanSignal)Parameter)))
            {
              if (!((CanSignal)Parameter).IsValid)
                ErrorMessage = Resources.CanSignalIsNotValid;
            }
            else
              ErrorMessage = Resources.CanParameterNotAvailable;

            // For CAN sources the result is derived from the message text, so an empty error
            // string means the signal is both listed in the settings and valid.
            ok = string.IsNullOrWhiteSpace(ErrorMessage);
          }
          else if (ParameterSource == ParameterSourceType.CanBus2)
          {
            // Same check as the first CAN channel, but against the second set of CAN settings.
            if (((CanSettings)Current.Resources["CanSettings2"]).Signals.Contains(((CanSignal)Parameter)))
            {
              if (!((CanSignal)Parameter).IsValid)
                ErrorMessage = Resources.CanSignalIsNotValid;
            }
            else
              ErrorMessage = Resources.CanParameterNotAvailable;

            ok = string.IsNullOrWhiteSpace(ErrorMessage);
          }
          else if (ParameterSource == ParameterSourceType.MathsChannel)
          {
            // A direct cast, so a Parameter that is not a MathsChannelEquation throws instead of
            // failing validation.
            var mathsEquation = (MathsChannelEquation)Parameter;
            // The equation must still exist in the current maths settings, have no error and have
            // an acceptable name; any one failing blocks the save.
            ok = ((MathsChannelSettings)Current.Resources["MathsChannelSettings"]).Equations.Contains(mathsEquation) && !mathsEquation.HasError && mathsEquation.IsNameOk;
            if (!ok)
              ErrorMessage = String.Format(Resources.MathsChannelHasError, mathsEquation.Name);
          }
          else if (ParameterSource == ParameterSourceType.HeartRateMonitor)
            ok = AvailableParameterSource.Contains(ParameterSourceType.HeartRateMonitor);
          else if (ParameterSource == ParameterSourceType.Obd)
            ok = AvailableParameterSource.Contains(ParameterSourceType.Obd);
        }
        else
          ErrorMessage = Resources.ParameterNotSet;

        return ok;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating what value the parameter has.
    /// </summary>
    /// <value> Value of parameter. </value>
    public object Parameter
    {
      get
      {
        return parameter;
      }

      set
      {
        SetProperty(ref parameter, value);

        // Display choices depend on the selected test, for example PowerToWeightRatio is only
        // offered for distance tests, so the bindings for both display properties are refreshed.
        if (value is PerformanceTest)
        {
          RaisePropertyChanged(nameof(AvailablePerformanceTestDisplayType));
          RaisePropertyChanged(nameof(PerformanceTestDisplay));
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating what source of parameter used.
    /// </summary>
    /// <value> One of the <see cref="ParameterSourceType" /> values. </value>
    public ParameterSourceType ParameterSource
    {
      get
      {
        return parameterSource;
      }

      set
      {
        // Returning early on an unchanged source keeps the current Parameter; without it,
        // reselecting the same source would reset the parameter to its default.
        if (value == parameterSource)
          return;

        // The old parameter is cleared before the source changes so that no handler sees the new
        // source paired with a value of the old source's type.
        Parameter = null;

        // After the source is stored, each case picks a default parameter for it; where nothing
        // suitable exists, Parameter stays null and IsOkToSave then reports ParameterNotSet.
        SetProperty(ref parameterSource, value);

        switch (parameterSource)
        {
          case ParameterSourceType.Gnss:
            Parameter = GpsParameterSourceType.Speed;
            break;
          case ParameterSourceType.LapTiming:
            Parameter = LapTimingParameterSourceType.CurrentLapTime;
            break;
          case ParameterSourceType.PerformanceTest:
            if (Current != null)
              Parameter = ((PerformanceTestSetup)Current.Resources["PerformanceTestSettings"]).AllTests[0];
            else
              Parameter = null;
            break;
          case ParameterSourceType.Can:
            if (Current != null)
              Parameter = ((CanSettings)Current.Resources["CanSettings"]).Signals.Count > 0 ? ((CanSettings)Current.Resources["CanSettings"]).Signals.FirstOrDefault(s => s.Source != CanOrBluetoothSourceType.DriverInfo) : null;
            else
              Parameter = null;
            break;
          case ParameterSourceType.CanBus2:
            // The second CAN channel only gets a default signal when the selected product is
            // HD1, matching the rule used when listing sources.
            if (Current != null && UserSettings.SelectedProduct == ProductType.HD1)
              Parameter = ((CanSettings)Current.Resources["CanSettings2"]).Signals.Count > 0 ? ((CanSettings)Current.Resources["CanSettings2"]).Signals.FirstOrDefault(s => s.Source != CanOrBluetoothSourceType.DriverInfo) : null;
            else
              Parameter = null;
            break;
          case ParameterSourceType.GeoFencing:
            if (Current is not null &&
                AvailableGeoFencingParameterSource is not null &&
                AvailableGeoFencingParameterSource.Count > 0)
            {
              Parameter = AvailableGeoFencingParameterSource[0];
            }
            else
              Parameter = null;
            break;
          case ParameterSourceType.MathsChannel:
            if (Current != null)
              Parameter = ((MathsChannelSettings)Current.Resources["MathsChannelSettings"]).Equations.Count > 0 ? ((MathsChannelSettings)Current.Resources["MathsChannelSettings"]).Equations[0] : null;
            else
              Parameter = null;
            break;
          case ParameterSourceType.SystemInformation:
            Parameter = SystemInformationParameterSourceType.FreeSpacePercent;
            break;
          case ParameterSourceType.StaticTarget:
            Parameter = StaticTargetSourceType.BearingToTarget;
            break;
          case ParameterSourceType.Obd:
            if (Current != null)
              Parameter = ((ObdSettings)Current.Resources["ObdSettings"]).Signals.Count > 0 ? ((ObdSettings)Current.Resources["ObdSettings"]).Signals[0] : null;
            else
              Parameter = null;
            break;
          case ParameterSourceType.HdLite:
            Parameter = HdLiteParameterSourceType.Ch0;
            break;
          case ParameterSourceType.HeartRateMonitor:
            Parameter = HeartRateMonitorParameterSourceType.BeatsPerMinute;
            break;
          case ParameterSourceType.StaticInformation:
            Parameter = StaticInformationParameterSourceType.FirmwareDateTime;
            break;
          case ParameterSourceType.Oled:
            // Falls back to the first available OLED value when DeltaV is not offered; an empty
            // list throws here.
            Parameter = AvailableOledParameterSource.Contains(OledParameterSourceType.DeltaV) ? OledParameterSourceType.DeltaV : AvailableOledParameterSource[0];
            break;
            
          default:
            Parameter = null;
            break;
        }
      }
    }

    /// <summary>
    /// Gets the performance test display types available for the element.
    /// </summary>
    /// <value> Collection of <see cref="PerformanceTestDisplayType" /> values. </value>
    public ReadOnlyCollection<PerformanceTestDisplayType> AvailablePerformanceTestDisplayType
    {
      get
      {
        var availablePerformanceTestDisplayType = new List<PerformanceTestDisplayType>();
        foreach (PerformanceTestDisplayType displayType in Enum.GetValues(typeof(PerformanceTestDisplayType)))
        {
          // Text elements may show every display type; other elements only numeric ones.
          if (ElementType == ElementType.Text || displayType.IsNumericValue())
          {
            availablePerformanceTestDisplayType.Add(displayType);
          }
        }

        return new ReadOnlyCollection<PerformanceTestDisplayType>(availablePerformanceTestDisplayType);
      }
    }

    public PerformanceTestDisplayType PerformanceTestDisplay
    {
      get
      {
        // The stored choice is only a preference; the returned value is changed to fit the current
        // test and the types offered.
        var displayPerformanceTestDisplayType = performanceTestDisplay;
        if (!AvailablePerformanceTestDisplayType.Contains(displayPerformanceTestDisplayType))
          displayPerformanceTestDisplayType = AvailablePerformanceTestDisplayType.Contains(PerformanceTestDisplayType.Distance) ? PerformanceTestDisplayType.Distance : AvailablePerformanceTestDisplayType[0];

        return displayPerformanceTestDisplayType;
      }

      set
      {
        SetProperty(ref performanceTestDisplay, value);
        // As with the units, the choice becomes the default for elements created later.
        DefaultPerformanceTestDisplay = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether display units of speed.
    /// </summary>
    /// <value> <see cref="SpeedUnit" /> . </value>
    public SpeedUnit SpeedUnits
    {
      get
      {
        return speedUnits;
      }

      set
      {
        SetProperty(ref speedUnits, value);
        DefaultSpeedUnits = value;
      }
    }

    /// <summary>
    /// Gets type of scene element.
    /// </summary>
    public ElementType ElementType { get; private set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Sets the property.
    /// </summary>
    /// <typeparam name="T">type </typeparam>
    /// <param name="property"> The property. </param>
    /// <param name="value"> The value. </param>
    /// <param name="propertyName"> Name of the property. </param>
    protected void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
    {
      // Two nulls count as equal, so nothing is raised and HasChanged is left alone.
      if (value == null && property == null)
        return;
      if (value == null && property != null)
      {
        OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property.ToString()));
      }
      else if (value != null && property == null)
      {
        // The old value is null here, so the event always carries a null previous value.
        OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property?.ToString()));
      }
      else if (!value.Equals(property))
      {
        OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property.ToString()));
      }
      else
      {
        return;
      }

      //If we get here, continue to set property as normal
      property = value;
      RaisePropertyChanged(propertyName);
      // Every accepted change marks the element as modified, subject to the scene-loading rule in
      // HasChanged.
      HasChanged = true;
    }

    /// <summary>
    /// Clears the has changed.
    /// </summary>
    internal void ClearHasChanged()
    {
      HasChanged = false;
    }

    /// <summary>
    /// Gets available source for element.
    /// </summary>
    internal void GetAvailableParameterSources()
    {
      // Cast without a null check; a missing resource gives a null generalSettings, which later
      // cases test before use.
      var generalSettings = (GeneralSettings)Current.Resources["GeneralSettings"];
      var availableParameterSources = new List<ParameterSourceType>();

      // Every source type is checked once, in enum order, and the result list keeps that order.
      var parameterSourceTypeValues = Enum.GetValues(typeof(ParameterSourceType)).Cast<ParameterSourceType>();
      
      foreach (var sourceType in parameterSourceTypeValues)
      {
        switch (sourceType)
        {
        case ParameterSourceType.None:
          // Only text elements may be given no source (a static label).
          if (ElementType == ElementType.Text)
            availableParameterSources.Add(sourceType);
          break;

        case ParameterSourceType.Can:
          if (Current == null || ((CanSettings)Current.Resources["CanSettings"]).SelectableSignals.Count <= 0)
            break;
          availableParameterSources.Add(sourceType);
          break;

        case ParameterSourceType.CanBus2:
          if (Current == null || UserSettings.SelectedProduct != ProductType.HD1 || ((CanSettings)Current.Resources["CanSettings2"]).SelectableSignals.Count <= 0)
            break;
          availableParameterSources.Add(sourceType);
          break;

        case ParameterSourceType.GeoFencing:
          if (Current == null)
            break;
          var availableGeoFencingSources = new List<string>();
          // The GeoFencing source is offered only to text elements that have at least one
          // region; each region adds one entry per GeoFencingSourceType.
          if ((ElementType == ElementType.Text) && (generalSettings is { VBox.GeoFencing.Regions.Count: > 0 }))
          {
            availableParameterSources.Add(sourceType);

          foreach(var region in generalSettings.VBox.GeoFencing.Regions)
          {
            foreach (var regionValue in Enum.GetValues(typeof(GeoFencingSourceType)).Cast<GeoFencingSourceType>())
            {
              // Each entry is the localised text for the source type with the region name
              // inserted, so IsOkToSave compares the stored string against this text.
              availableGeoFencingSources.Add(string.Format(((Enum)regionValue).LocalisedString(), region.Name));
            }
          }
        }
          // The list is replaced even when empty, so an element that cannot use geofencing gets an
          // empty list rather than keeping an older one.
          AvailableGeoFencingParameterSource = new (availableGeoFencingSources);
          availableGeoFencingSources = null;
          break;

        case ParameterSourceType.Gnss:
          if (Current == null)
            break;
          AvailableGpsParameterSource = new (this.GetAvailableEnumValues(Enum.GetValues(typeof(GpsParameterSourceType)).Cast<GpsParameterSourceType>()));

          if (AvailableGpsParameterSource.Count <= 0)
            break;
          availableParameterSources.Add(sourceType);
          break;

        case ParameterSourceType.HeartRateMonitor:
          if ((Current == null) || (generalSettings == null) || !generalSettings.BlueTooth.IsHeartRateMonitorEnabled)
            break;
          AvailableHrmParameters = new (this.GetAvailableEnumValues(Enum.GetValues(typeof(HeartRateMonitorParameterSourceType)).Cast<HeartRateMonitorParameterSourceType>()));

          if (AvailableHrmParameters.Count <= 0)
            break;

          availableParameterSources.Add(sourceType);
          break;

        case ParameterSourceType.LapTiming:
          if ((Current == null) || (generalSettings == null))
            break;

          var lapTiming = (LapTimingProperties)Current.Resources["LapTimingProperties"];
          var availableLapTimingSources = this.GetAvailableEnumValues(Enum.GetValues(typeof(LapTimingParameterSourceType)).Cast<LapTimingParameterSourceType>());

          // The lap timing sources are narrowed further by UseInOptionMode, which depends on
          // whether the split is used as a second start line.
          AvailableLapTimingSource = new (availableLapTimingSources.Where(i => UseInOptionMode(i, lapTiming.UseSplitAsSecondStartLine)).ToList());
          if (AvailableLapTimingSource.Count <= 0)
            break;
          availableParameterSources.Add(sourceType);
          break;

        case ParameterSourceType.MathsChannel:
          if (Current != null && ((MathsChannelSettings)Current.Resources["MathsChannelSettings"]).Equations.Count > 0)
            availableParameterSources.Add(sourceType);
          break;

        case ParameterSourceType.Obd:
          if (Current != null && ((ObdSettings)Current.Resources["ObdSettings"]).Signals.Count > 0)
            availableParameterSources.Add(sourceType);
          break;

        case ParameterSourceType.Oled:
          if ((Current == null) || (generalSettings == null) || generalSettings.Serial.SerialApplication != SerialApplicationType.Oled)
            break;
          AvailableOledParameterSource = new (this.GetAvailableEnumValues(Enum.GetValues(typeof(OledParameterSourceType)).Cast<OledParameterSourceType>()));

          if (AvailableOledParameterSource.Count <= 0)
            break;
          availableParameterSources.Add(sourceType);
          break;

        case ParameterSourceType.PerformanceTest:
          if (((PerformanceTestSetup)Application.Current.Resources["PerformanceTestSettings"]).AvailablePerformanceTest.Count <= 0)
            break;
          availableParameterSources.Add(sourceType);
          break;

        case ParameterSourceType.StaticInformation:
          if ((Current == null) || (generalSettings == null))
            break;

          AvailableStaticInformation = new (this.GetAvailableEnumValues(Enum.GetValues(typeof(StaticInformationParameterSourceType)).Cast<StaticInformationParameterSourceType>()));

          if (AvailableStaticInformation.Count <= 0)
            break;
          availableParameterSources.Add(sourceType);
          break;

        case ParameterSourceType.StaticTarget:
          // Both the enable flag and the target's validity are needed.
          if ((generalSettings == null) || !generalSettings.VBox.IsStaticTargetEnabled || (generalSettings == null) || !generalSettings.VBox.StaticTarget.IsValid)
            break;

          foreach (var targetValue in Enum.GetValues(typeof(StaticTargetSourceType)).Cast<StaticTargetSourceType>())
          {
            // The source is added once, as soon as any target value can be shown by this element;
            // the inner break only leaves the loop.
            if (ElementType == ElementType.Text || targetValue.IsNumericValue())
            {
              availableParameterSources.Add(sourceType);
              break;
            }
          }
          break;

        case ParameterSourceType.SystemInformation:
          if ((Current == null))
            break;
          var availableSystemInformationSources = this.GetAvailableEnumValues(Enum.GetValues(typeof(SystemInformationParameterSourceType)).Cast<SystemInformationParameterSourceType>());

          // LoggingActiveFlag is only offered while the first CAN settings are logging.
          if (!((CanSettings)Current.Resources["CanSettings"]).IsLogging && availableSystemInformationSources.Contains(SystemInformationParameterSourceType.LoggingActiveFlag))
            availableSystemInformationSources.Remove(SystemInformationParameterSourceType.LoggingActiveFlag);

          AvailableSystemInformation = new (availableSystemInformationSources);
          if (AvailableSystemInformation.Count > 0)
            availableParameterSources.Add(sourceType);
          availableSystemInformationSources = null;
          break;

        case ParameterSourceType.HdLite:
          // HD-Lite values are not offered when the product is HD1.
          if ((Current == null) || UserSettings.SelectedProduct == ProductType.HD1)
            break;

          AvailableHdLiteParameters = new (this.GetAvailableEnumValues(Enum.GetValues(typeof(HdLiteParameterSourceType)).Cast<HdLiteParameterSourceType>()));

          if (AvailableHdLiteParameters.Count <= 0)
            break;
          availableParameterSources.Add(sourceType);
          break;

        default:
          // Any source type without its own case is offered to text elements only.
          if (ElementType == ElementType.Text)
            availableParameterSources.Add(sourceType);
          break;
        }
      }

      AvailableParameterSource = new (availableParameterSources);
      RaisePropertyChanged(nameof(AvailableParameterSource));

      // If the current source is no longer offered, the parameter is cleared, but ParameterSource
      // keeps its value; IsOkToSave then fails on that source.
      if (!AvailableParameterSource.Contains(ParameterSource))
        Parameter = null;
    }

    /// <summary>
    /// Gets the enumeration values that may be displayed for the element.
    /// </summary>
    /// <typeparam name="T"> Type of enumeration. </typeparam>
    /// <param name="enumValues"> Values to filter. </param>
    /// <returns> The values available for the element. </returns>
    private List<T> GetAvailableEnumValues<T>(IEnumerable<T> enumValues)
    {
      var availableValues = new List<T>();
      foreach (var value in enumValues)
      {
        // Values marked DoNotDisplay, or needing a function this installation lacks, are always
        // dropped.
        if (value.DoNotDisplay() || !value.RequiredPermissionAvailable(RegisteredFunctions.SupportedFunctions))
          continue;

        // Non-numeric values are kept only for text elements.
        if (value.IsNumericValue())
          availableValues.Add(value);
        else if (ElementType == ElementType.Text)
          availableValues.Add(value);
      }

      return availableValues;
    }

    /// <summary>
    /// Determines whether lap timing source paramater to be used in options.
    /// </summary>
    /// <param name="source"> Source parameter to compare. </param>
    /// <param name="useSplitAsSecondStartLine"> Use second start line as use split. </param>
    /// <returns> A value indicating whether the lap timing option is supported. </returns>
    internal static bool UseInOptionMode(LapTimingParameterSourceType source, bool useSplitAsSecondStartLine)
    {
      // if we are using split lines then return the options specified
      if (useSplitAsSecondStartLine)
      {
        // With the split used as a second start line, lap distance and lap number are excluded.
        return !(source == LapTimingParameterSourceType.CurrentLapDistance ||
                 source == LapTimingParameterSourceType.CurrentLap);
      }

      // else return the default condition for typical laps: the second start line values need it
      return (source != LapTimingParameterSourceType.BravarexCurrentLapFromStartFinishLine &&
              source != LapTimingParameterSourceType.BravarexCurrentLapFromSplitLine);
    }

    /// <summary>
    /// Raises the parameter property changed.
    /// </summary>
    internal void RaiseParameterPropertyChanged()
    {
      RaisePropertyChanged(nameof(ParameterSource));
      RaisePropertyChanged(nameof(Parameter));
    }

    /// <summary>
    /// Determines whether parameter is signed or not.
    /// </summary>
    /// <returns> True if parameter is signed otherwise false. </returns>
    public bool IsParameterSigned()
    {
      // A null parameter is always treated as unsigned.
      var isSigned = false;
      if (parameter == null)
        return isSigned;

      switch (ParameterSource)
      {
        case ParameterSourceType.Gnss:
          if (parameter is GpsParameterSourceType type)
          {
            var temp = type;
            isSigned = (temp == GpsParameterSourceType.LongitudinalAcceleration) || (temp == GpsParameterSourceType.LateralAcceleration) || (temp == GpsParameterSourceType.VerticalSpeed);
          }

          break;

        case ParameterSourceType.PerformanceTest:
          // This reads the stored display type, not the adjusted value from
          // PerformanceTestDisplay.
          isSigned = performanceTestDisplay == PerformanceTestDisplayType.PeakAcceleration;
          break;

        case ParameterSourceType.Can:
        case ParameterSourceType.CanBus2:
        case ParameterSourceType.MathsChannel:
        case ParameterSourceType.Obd:
        case ParameterSourceType.StaticTarget:
        case ParameterSourceType.HdLite:
          // These sources are always treated as possibly negative, whatever signal or value is
          // chosen.
          isSigned = true;
          break;

        case ParameterSourceType.Oled:
          if (parameter is OledParameterSourceType)
          {
            var temp = (OledParameterSourceType)parameter;
            isSigned = temp == OledParameterSourceType.DeltaT || temp == OledParameterSourceType.DeltaV;
          }

          break;

        default:
          isSigned = false;
          break;
      }

      return isSigned;
    }

    #endregion Methods

    #region IController implementation

    /// <summary>
    /// Gets unique identifier for IHasChanged implementation.
    /// </summary>
    /// <value> Unique identifier. </value>
    public Guid HasChangedIdentifier
    {
      // A fixed value, so every instance returns the same identifier.
      get { return Guid.Parse("{a9c6c74b-352a-491f-bd51-35b2afaf21c9}"); }
    }

    /// <summary>
    /// Event for informing that the Parameter Properties has changed.
    /// </summary>
    public event EventHandler<HasChangedEventArgs> OnHasChanged;
    /// <summary>
    /// Restores previous settings that were modified.
    /// </summary>
    /// <param name="reader"> Xml reader. </param>
    public void UndoChanges(XmlReader reader)
    {
      // Undo from XML is not supported for this type and always throws.
      throw new NotSupportedException();
    }

    #endregion IController implementation
  }
}
