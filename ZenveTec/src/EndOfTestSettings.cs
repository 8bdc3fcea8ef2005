namespace ZenveTec
{
    using Racelogic.Utilities.Win;

    /// <summary>
    /// Class EndOfTestSettings.
    /// </summary>
    /// <seealso cref="Racelogic.Utilities.Win.BasePropertyChanged" />
    public class EndOfTestSettings : BasePropertyChanged
    {
        /// <summary>
        /// Backing field for <see cref="IsResetEnabled"/>.
        /// </summary>
        private bool isResetEnabled;

        private double delaySeconds = 10; 

        /// <summary>
        /// Initializes a new instance of the <see cref="EndOfTestSettings"/> class.
        /// </summary>
        internal EndOfTestSettings()
        {
        }

        /// <summary>
        /// Gets or sets the delay seconds before test will finish.
        /// </summary>
        /// <value>The delay seconds.</value>
        public double DelaySeconds
        {
            // Reads 0 while resetting is off, so callers get no delay without losing the stored
            // value.
            get => this.isResetEnabled ? this.delaySeconds : 0d;
            set
            {
                this.delaySeconds = value;
                this.RaisePropertyChanged("DelaySeconds");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [delay reset].
        /// </summary>
        /// <value><c>true</c> if [delay reset]; otherwise, <c>false</c>.</value>
        public bool IsResetEnabled
        {
            get => this.isResetEnabled;
            // DelaySeconds is raised as well, because its reported value depends on this flag.
            set
            {
                this.isResetEnabled = value;
                this.RaisePropertyChanged("IsResetEnabled");
                this.RaisePropertyChanged("DelaySeconds");
            }
        }
    }
}
