using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Utilities.Win;
using ZenveTec.Settings.Properties;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Describes the properties of an audio channel.
    /// </summary>
    /// <seealso cref="Racelogic.Utilities.Win.BasePropertyChanged" />
    public class AudioChannel : BasePropertyChanged
    {
        #region Fields

        private AlcGainType alcGain;
        private AlcSensitivityType alcSensitivity;
        private bool hasChanged;
        private readonly Guid hasChangedIdentifier = Guid.NewGuid();
        private bool? lineLevel = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioChannel" /> class.
        /// </summary>
        public AudioChannel()
        {
            // HD1 channels start with LineLevel null rather than false, matching the LineLevel
            // setter, which forces null on HD1.
            if (GetProductType() == ProductType.HD1)
            {
                lineLevel = null;
            }
        }

        /// <summary>
        /// Asks the messenger's registered handler for the current product; the answer is whatever
        /// that handler fills into Response.
        /// </summary>
        private ProductType GetProductType()
        {
            var productMessage = RequestProductMessage.Create();
            WeakReferenceMessenger.Default.Send(productMessage);
            return productMessage.Response;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="AlcGainType"/> the <see cref="AudioChannel"/> will use.
        /// </summary>
        /// <value>
        /// The <see cref="AlcGainType"/>
        /// </value>
        public AlcGainType AlcGain
        {
            get
            {
                // While sensitivity is anything but off the gain reads as Auto whatever is stored,
                // so a gain set earlier reappears once sensitivity returns to off.
                return this.alcSensitivity == AlcSensitivityType.off ? this.alcGain : AlcGainType.Auto;
            }

            set
            {
                this.SetProperty(ref this.alcGain, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="AlcSensitivityType"/> the <see cref="AudioChannel"/> will use.
        /// </summary>
        /// <value>
        /// The <see cref="AlcSensitivityType"/>
        /// </value>
        public AlcSensitivityType AlcSensitivity
        {
            get
            {
                return this.alcSensitivity;
            }

            set
            {
                this.SetProperty(ref this.alcSensitivity, value);

                // Need to notify that the available ALC Gain has changed when the AlcSensitvity has been changed
                this.RaisePropertyChanged(nameof(this.AvailableAlcGain));
                // Picking a gain from the new list keeps the stored gain valid after a sensitivity
                // change: ZerodB when offered, otherwise the first entry (Auto when sensitivity is
                // on). The field is written directly, so this step alone neither raises
                // OnHasChanged nor sets HasChanged.
                this.alcGain = this.AvailableAlcGain.Contains(AlcGainType.ZerodB) ? AlcGainType.ZerodB : this.AvailableAlcGain.First();
                this.RaisePropertyChanged(nameof(this.AlcGain));
            }
        }

        /// <summary>
        /// Gets the available ALC gain.
        /// </summary>
        /// <value>
        /// An read-only collection of AlcGainType items.
        /// </value>
        public ReadOnlyCollection<AlcGainType> AvailableAlcGain
        {
            get
            {
                if (this.alcSensitivity == AlcSensitivityType.off)
                {
                    var alcGainTypes = new List<AlcGainType>();
                    // With sensitivity off every gain except Auto is offered, sorted by numeric
                    // value so the list order does not depend on declaration order.
                    foreach (AlcGainType item in Enum.GetValues(typeof(AlcGainType)).Cast<AlcGainType>().Where(i => (i != AlcGainType.Auto)))
                    {
                        alcGainTypes.Add(item);
                    }

                    return new ReadOnlyCollection<AlcGainType>(alcGainTypes.OrderBy(i => (int)i).ToList());
                }

                // Any other sensitivity offers only Auto, which is why the fallback in the
                // AlcSensitivity setter always finds an entry.
                return new ReadOnlyCollection<AlcGainType>(new List<AlcGainType> { AlcGainType.Auto });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether line level should be in use.
        /// </summary>
        /// <value>
        ///   <c>true</c> if line level is in use; <c>false</c> if not; <c>null</c> if the selected product is HD1.
        /// </value>
        public bool? LineLevel
        {
            get
            {
                return this.lineLevel;
            }

            set
            {
                // need to reset line level if the product is an HD1
                if (GetProductType() == ProductType.HD1)
                {
                    // HD1 always stores null here, whatever the caller passes, so Reset(false)
                    // still ends up null on HD1.
                    value = null;
                }

                this.SetProperty(ref this.lineLevel, value);
            }
        }

        #endregion

        #region Properties and Indexers

        #region Properties

        internal bool HasChanged
        {
            get
            {
                return this.hasChanged;
            }

            set
            {
                this.hasChanged = value;
            }
        }

        #endregion

        #endregion

        #region Methods

        internal void ClearHasChanged()
        {
            this.HasChanged = false;
        }

        /// <summary>
        /// Sensitivity is set before gain because the sensitivity setter overwrites the gain; the
        /// order leaves a stored gain of ZerodB. The flag is cleared last so the reset itself does
        /// not count as a user edit.
        /// </summary>
        internal void Reset(bool? lineLevel)
        {
            this.AlcSensitivity = AlcSensitivityType.high;
            this.AlcGain = AlcGainType.ZerodB;
            this.LineLevel = lineLevel;

            this.ClearHasChanged();
        }

        #endregion

        #region Support Code

        /// <summary>
        /// A generic method that updates the <see cref="BasePropertyChanged.PropertyChanged"/> event handler with the
        /// name of the property that was sent in. It also checks to see if the value is different, and if so then
        /// it changes the value of the property.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="property">The property.</param>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Property name, leave null to take property name from CallerMemberName.</param>
        // ReSharper disable once IdentifierTypo
        private void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            // Unchanged values raise no event and leave HasChanged alone. A null reference-type
            // value would throw here.
            if (value.Equals(property))
            {
                return;
            }

            // Event that indicates something has been changed
            this.OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property.ToString()));

            // Assign the property
            property = value;

            // Invoke the PropertyChanged event handler
            this.RaisePropertyChanged(propertyName);

            // Indicate something has been changed
            this.HasChanged = true;
        }

        #region IOutputLog Implementation

        /// <inheritdoc />
        public Guid HasChangedIdentifier => this.hasChangedIdentifier;

        /// <inheritdoc />
        public event EventHandler<HasChangedEventArgs> OnHasChanged;

        #endregion

        #endregion
    }
}
