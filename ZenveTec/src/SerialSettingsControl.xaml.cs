/*
 * Code-behind for the serial settings view. It builds the control from XAML and offers one
 * dictionary of localized unit text for binding.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using ZenveTec.Properties;
using Racelogic.WPF.Utilities;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for SerialSettingsControl.xaml
    /// </summary>
    public partial class SerialSettingsControl : UserControl
    {
        public SerialSettingsControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Each read builds a new one-entry dictionary: the Hd1ProEdition resource text maps to the
        /// IsRequiredForOled text.
        /// </summary>
        public Dictionary<string, string> RequiredUnitInformation
        {
            get
            {
                Dictionary<string, string> requiredUnitInformation = new Dictionary<string, string>();
                requiredUnitInformation.Add(Properties.Resources.Hd1ProEdition, Properties.Resources.IsRequiredForOled);
                return requiredUnitInformation;
            }
        }
    }
}
