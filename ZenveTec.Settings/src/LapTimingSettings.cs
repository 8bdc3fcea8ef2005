/*
 * Holds lap-timing settings: start/finish line options, gate width, ignore counts, track display,
 * country, circuit and a list of SplitPoint splits. Each setter stores its value and raises
 * PropertyChanged without comparing it to the current one. The constructor registers the instance
 * with the default WeakReferenceMessenger, so a LapTimingModeChangedMessage sent anywhere updates
 * the read-only Mode string. The class keeps no HasChanged flag and no OnHasChanged event.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Core;
using Racelogic.Utilities.Win;
using Racelogic.DataSource;
using ZenveTec.Settings.Messages;

namespace ZenveTec.Settings
{
    public class LapTimingSettings : BasePropertyChanged, IRecipient<LapTimingModeChangedMessage>
    {
        /// <summary>
        /// 25 m gate width, used as the starting value of gateWidthMetres.
        /// </summary>
        public static readonly double DefaultGateWidthMetres = 25.0;

        private bool useMultipleStartFinishLines;
        private bool useSplitAsSecondStartLine;
        /// <summary>
        /// Mode reads "soft_fixed" until a LapTimingModeChangedMessage says otherwise.
        /// </summary>
        private string mode = "soft_fixed";
        private SplitPoint secondStartLine;
        private double gateWidthMetres = DefaultGateWidthMetres;
        private int ignoreFinishLineCount;
        private int ignoreStartLineCount;
        private bool isStartFinishStartOnly;
        private bool showTrack;
        private string country;
        private string circuit;

        private List<SplitPoint> splitsList = new List<SplitPoint>();

        public LapTimingSettings()
        {
            // RegisterAll subscribes the object for every IRecipient interface it implements. The
            // messenger holds it weakly, so registration alone does not keep the object alive.
            WeakReferenceMessenger.Default.RegisterAll(this);
        }

        public virtual bool UseMultipleStartFinishLines { get => useMultipleStartFinishLines;
            set
            {
                useMultipleStartFinishLines = value;
                RaisePropertyChanged("UseMultipleStartFinishLines");
            } }


        public virtual bool UseSplitAsSecondStartLine { get => useSplitAsSecondStartLine;
            set
            {
                useSplitAsSecondStartLine = value;
                RaisePropertyChanged("UseSplitAsSecondStartLine");
            } }

        public virtual SplitPoint SecondStartLine { get => secondStartLine;
            set
            {
                secondStartLine = value;
                RaisePropertyChanged("SecondStartLine");
            } }

        public virtual double GateWidthMetres { get => gateWidthMetres;
            set
            {
                gateWidthMetres = value;
                RaisePropertyChanged("GateWidthMetres");
            } }

        public virtual int IgnoreFinishLineCount { get => ignoreFinishLineCount;
            set
            {
                ignoreFinishLineCount = value;
                RaisePropertyChanged("IgnoreFinishLineCount");
            } }

        public virtual int IgnoreStartLineCount { get => ignoreStartLineCount;
            set
            {
                ignoreStartLineCount = value;
                RaisePropertyChanged("IgnoreStartLineCount");
            } }

        public virtual bool IsStartFinishStartOnly { get => isStartFinishStartOnly;
            set
            {
                isStartFinishStartOnly = value;
                RaisePropertyChanged("IsStartFinishStartOnly");
            } }

        public virtual bool ShowTrack { get => showTrack;
            set
            {
                showTrack = value;
                RaisePropertyChanged("ShowTrack");
            } }

        public virtual string Country { get => country;
            set
            {
                country = value;
                RaisePropertyChanged("Country");
            } }

        public virtual string Circuit { get => circuit;
            set
            {
                circuit = value;
                RaisePropertyChanged("Circuit");
            } }

        /// <summary>
        /// Has no setter. Only Receive changes the backing field, and that raises no
        /// PropertyChanged.
        /// </summary>
        public string Mode => mode;

        /// <summary>
        /// Each read wraps the current list in a new read-only view. The view shows later edits to
        /// that list, but not a list swapped in later through SplitsList.
        /// </summary>
        public ReadOnlyCollection<SplitPoint> Splits => new ReadOnlyCollection<SplitPoint>(splitsList);

        public virtual List<SplitPoint> SplitsList { get => splitsList;
            // Swapping the list raises no PropertyChanged.
            set { splitsList = value; } }

        public void Receive(LapTimingModeChangedMessage message)
        {
            // A null value or true gives "soft_fixed"; only an explicit false gives "fixed".
            mode = (!message.Value.HasValue || message.Value.Value) ? "soft_fixed" : "fixed";
        }
    }
}
