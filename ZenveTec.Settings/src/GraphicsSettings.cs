using System;
using System.Xml;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Graphics Settings
    ///</summary>
    public class GraphicsSettings : BasePropertyChanged
    {
        #region Class Constants

        /// <summary>
        /// Default Max File Size in Gb
        /// </summary>
        internal const double DefaultMaxFileSizeGb = 2;
        /// <summary>
        /// Minimum size that it is allowed to set with Auto Max File Size
        /// </summary>
        public static double MinimumAllowedFileSizeGb => DefaultMaxFileSizeGb;

        /// <summary>
        /// Max size that it is allowed to set with Auto Max File size
        /// </summary>
        public static double MaximumAllowedFileSizeGb => 4.0d;

        #endregion

        #region Instance Variables

        /// <summary>
        /// HasChanged Instance Variable
        /// </summary>
        private bool hasChanged;

        /// <summary>
        /// Max File Size in Gb Instance Variable
        /// </summary>
        private double maxFileSizeGb = DefaultMaxFileSizeGb;

        #endregion

        #region Public Events
        /// <summary>
        /// On Has Changed Event Handler
        /// </summary>
        public event EventHandler<HasChangedEventArgs> OnHasChanged;

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets The Max File Size Gb Property
        /// </summary>
        public double MaxFileSizeGb
        {
            get { return maxFileSizeGb; }
            set
            {
                // Exact double comparison; any different value, even a tiny rounding difference,
                // counts as a change.
                if (value != maxFileSizeGb)
                {
                    // The event carries the previous value, so it is raised before the field is
                    // overwritten; moving it below the assignment would report the new value
                    // instead.
                    OnHasChanged?.Invoke(this, new HasChangedEventArgs(nameof(MaxFileSizeGb), maxFileSizeGb.ToString()));
                    maxFileSizeGb = value;
                    RaisePropertyChanged();
                    // HasChanged here is a plain flag with no notification; LoggingSettings reads
                    // it when computing its own HasChanged.
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets The HasChanged Property
        /// </summary>
        internal bool HasChanged
        {
            get { return hasChanged; }
            set { hasChanged = value; }
        }

        /// <inheritdoc />
        public Guid HasChangedIdentifier => Guid.Parse("{F3E3F886-CE08-4AE5-AE57-495CD7573A38}");
        #endregion

        #region Methods

        /// <summary>
        /// Clear the HasChanged Flag 
        /// </summary>
        public void ClearHasChanged()
        {
            HasChanged = false;
        }
        /// <summary>
        /// Reset the Graphics Settings to Default
        /// </summary>
        public void Reset()
        {
            // Reset goes through the property, so the OnHasChanged event fires with the old size
            // if it differed from the default.
            MaxFileSizeGb = DefaultMaxFileSizeGb;
            // Cleared after the setter because the setter marks the settings dirty.
            ClearHasChanged();
        }
        #endregion

        /// <inheritdoc />
        public void UndoChanges(XmlReader reader)
        {
            throw new NotImplementedException();
        }
    }
}
