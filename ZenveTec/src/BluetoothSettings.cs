using System.Windows;
using System.Windows.Input;
using Racelogic.Core;
using Racelogic.Core.Win;
using ZenveTec.Settings;

namespace ZenveTec;

public class BluetoothSettings : Settings.BluetoothSettings
{
    #region Constructor
    public BluetoothSettings()
    {
        // Signals
        SetObdSignalSource(() => ((ObdSettings)Application.Current.Resources["ObdSettings"]).Signals.Count);

        // Commands

        AddRemoveHeartRateMonitorElement = new Racelogic.Core.Win.RacelogicCommand(this.ExecuteAddRemoveHeartRateMonitorElement, this.CanAddRemoveHeartRateMonitorElement);

        // IPropertyChanged hanlders
        this.PropertyChanged += (s, 
            e) =>
        {
            // Any change to IsHeartRateMonitorEnabled, from the command or elsewhere, adds or
            // removes the heart-rate element on the scene canvas, so the setting and the scene
            // stay in step.
            if (string.Equals(e.PropertyName, nameof(this.IsHeartRateMonitorEnabled)))
            {
                ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AddRemoveHeartRateMonitor(
                    this.IsHeartRateMonitorEnabled);
            }
        };
    }

    public ICommand AddRemoveHeartRateMonitorElement { get; private set; }

    #endregion

    #region Implementation

    #region Commands

    /// <summary>
    /// Determines whether this instance [can add remove heart rate monitor element] the specified parameter.
    /// </summary>
    /// <param name="param">The parameter.</param>
    /// <returns>
    ///   <c>true</c> if this instance [can add remove heart rate monitor element] the specified parameter; otherwise, <c>false</c>.
    /// </returns>
    private bool CanAddRemoveHeartRateMonitorElement(object param)
    {
        // The toggle is always available; the command never disables itself.
        return true;
    }

    /// <summary>
    /// Executes the add remove heart rate monitor element.
    /// </summary>
    /// <param name="param">The parameter.</param>
    private void ExecuteAddRemoveHeartRateMonitorElement(object param)
    {
        // Flipping the flag raises PropertyChanged, and the constructor's handler updates the
        // scene from that.
        this.IsHeartRateMonitorEnabled = !this.IsHeartRateMonitorEnabled;
    }
    #endregion

    #endregion
}
