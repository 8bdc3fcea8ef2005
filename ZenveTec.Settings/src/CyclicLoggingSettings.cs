using System.Runtime.CompilerServices;
using Racelogic.Utilities;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Cyclic Logging Settings
    /// </summary>
    public class CyclicLoggingSettings : BasePropertyChanged
    {
        #region Instance Variables

        /// <summary>
        /// Disk Space Reserved for files
        /// </summary>
        private int diskSpaceReservedForVboFiles;

        /// <summary>
        /// is Enabled
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// Minimun space required for files
        /// </summary>
        private int minimumSpaceRequiredForMp4VboFilePair;

        /// <summary>
        /// Initializes a new instance of the <see cref="CyclicLoggingSettings"/> class.
        /// </summary>
        public CyclicLoggingSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyclicLoggingSettings"/> class.
        /// </summary>
        /// <param name="isEnabled">If Cyclic Logging has been enabled in the FPGA Update</param>
        public CyclicLoggingSettings(bool isEnabled)
        {
            // Unlike the three-argument constructor this goes through the property, so a true
            // value marks the new object as changed.
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyclicLoggingSettings"/> class.
        /// </summary>
        /// <param name="isEnabled">If Cyclic Logging has been Enabled by user</param>
        /// <param name="diskSpaceReservedForVboFiles">How much space been reserved for Vbo Files</param>
        /// <param name="minimumSpaceRequiredForMp4File">How much space been reserved for Media Files</param>
        public CyclicLoggingSettings(bool isEnabled, int diskSpaceReservedForVboFiles, int minimumSpaceRequiredForMp4File)
        {
            // Fields are written directly so a restored object starts with HasChanged false.
            this.isEnabled = isEnabled;
            this.diskSpaceReservedForVboFiles = diskSpaceReservedForVboFiles;
            // The argument named for the MP4 file fills the MP4/VBO pair minimum.
            minimumSpaceRequiredForMp4VboFilePair = minimumSpaceRequiredForMp4File;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Disk Reserved for Vbo Files Property
        /// </summary>
        public int DiskSpaceReservedForVboFilesMb
        {
            get { return diskSpaceReservedForVboFiles; }
            set { SetProperty(ref diskSpaceReservedForVboFiles, value); }
        }

        /// <summary>
        /// Gets a value indicating whether The HasChanged Property
        ///</summary>
        public bool HasChanged { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether The is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            // Dirty tracking comes from SetProperty; an equal value is ignored.
            set => SetProperty(ref isEnabled, value);
        }

        /// <summary>
        /// Gets or sets the minimum space needed for a Mp4/Vbo Pair.
        /// </summary>
        public int MinimumSpaceRequiredForMp4VboFilePairMb
        {
            get => minimumSpaceRequiredForMp4VboFilePair;
            set => SetProperty(ref minimumSpaceRequiredForMp4VboFilePair, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clear the HasChanged Flag.
        /// </summary>
        internal void ClearHasChanged()
        {
            HasChanged = false;
        }

        /// <summary>
        /// Reset back to default values.
        /// </summary>
        internal void Reset()
        {
            // Reset does not clear HasChanged; callers clear it afterwards.
            IsEnabled = false;
            // The defaults are 4096 MB, or 4 GB, for each MP4/VBO pair and 24576 MB, or 24 GB, for
            // VBO files.
            MinimumSpaceRequiredForMp4VboFilePairMb = 4096;
            DiskSpaceReservedForVboFilesMb = 24576;
        }

        /// <summary>
        /// Change values but raise a flag.
        /// </summary>
        /// <typeparam name="T">Type of the member.</typeparam>
        /// <param name="property">Property to set.</param>
        /// <param name="value">Value to set it to.</param>
        /// <param name="propertyName">Name of the Property.</param>
        private void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses value.Equals, so a null value would throw; the types used here are int and
            // bool.
            if (!value.Equals(property))
            {
                property = value;
                RaisePropertyChanged(propertyName);
                HasChanged = true;
            }
        }
        #endregion
    }
}
