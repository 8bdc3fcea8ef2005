/*
 * Holds the signal properties control, whose constructor only loads its markup, and a message that
 * carries a replacement CanSignal together with the elements that must be updated to use it.
 */
using Racelogic.CanPackage;
using Racelogic.DataSource;
using Racelogic.Utilities;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using VBoxVideo.Shared.Messages;
using ZenveTec.Settings;
using Racelogic.Core;

namespace ZenveTec
{
    public partial class CanSignalPropertiesControl
    { 
        public CanSignalPropertiesControl()
        {
            this.InitializeComponent();
        }
    }

    public class CanSignalReplacedMessage
    {
        public CanSignalReplacedMessage(CanSignal newSignal, List<object> elementsToBeUpdated)
        {
            this.NewSignal = newSignal;
            this.ElementsToBeUpdated = elementsToBeUpdated;
        }

        public CanSignal NewSignal { get; }

        /// <summary>
        /// The list is stored as given rather than copied, so the sender and every receiver share
        /// the same instance.
        /// </summary>
        public List<object> ElementsToBeUpdated { get; }
    }
}
