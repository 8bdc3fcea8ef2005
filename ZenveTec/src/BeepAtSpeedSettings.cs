namespace ZenveTec
{
    using Racelogic.DataSource;
    using Racelogic.Utilities.Win;

    /// <summary>
    /// Class BeepAtSpeedSettings.
    /// </summary>
    /// <seealso cref="Racelogic.Utilities.Win.BasePropertyChanged" />
    public class BeepAtSpeedSettings : BasePropertyChanged
    {
        /// <summary>
        /// Backing field for <see cref="BeepOnce"/>.
        /// </summary>
        private bool beepOnce;

        /// <summary>
        /// Backing field for <see cref="IsEnabled"/>.
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// Backing field for <see cref="Speed"/>.
        /// </summary>
        private double speed;

        /// <summary>
        /// Backing field for <see cref="SpeedUnits"/>.
        /// </summary>
        private SpeedUnit speedUnits;

        /// <summary>
        /// Initializes a new instance of the <see cref="BeepAtSpeedSettings"/> class.
        /// </summary>
        internal BeepAtSpeedSettings()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether [beep once].
        /// </summary>
        /// <value><c>true</c> if [beep once]; otherwise, <c>false</c>.</value>
        public bool BeepOnce
        {
            get => this.beepOnce;
            set
            {
                this.beepOnce = value;
                this.RaisePropertyChanged("BeepOnce");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            get => this.isEnabled;
            set
            {
                this.isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the speed.
        /// </summary>
        /// <value>The speed.</value>
        public double Speed
        {
            get => this.speed;
            set
            {
                this.speed = value;
                this.RaisePropertyChanged("Speed");
            }
        }

        /// <summary>
        /// Gets or sets the speed units.
        /// </summary>
        /// <value>The speed units.</value>
        public SpeedUnit SpeedUnits
        {
            get => this.speedUnits;
            set
            {
                this.speedUnits = value;
                this.RaisePropertyChanged("SpeedUnits");
            }
        }
    }
}
