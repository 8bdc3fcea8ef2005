using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VBoxVideo.Can;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec;

public partial class HdmiSettingsControl
{
    public HdmiSettingsControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets a list of the required unit information for this setting.
    /// </summary>
    public Dictionary<string, string> RequiredUnitInformation
    {
        // Built as a new dictionary on each read. Its single entry states the edition that HDMI
        // requires.
        get { return new Dictionary<string, string>() { { Properties.Resources.Hd1ProEdition, Properties.Resources.IsRequiredForHdmi } }; }
    }
}
