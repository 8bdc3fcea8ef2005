using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Utilities.Win;
using ZenveTec.Settings.Properties;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Describes the properties contained within the audio settings.
    /// </summary>
    /// <seealso cref="Racelogic.Utilities.Win.BasePropertyChanged" />
    /// <seealso cref="IRecipient{ProductTypeChangedMessage}" />
    public class AudioSettings : BasePropertyChanged, IRecipient<ProductTypeChangedMessage>
    {
        private const AudioChannelsType DefaultHd1AudioChannelsType = AudioChannelsType.mixed;
        private const AudioChannelsType DefaultHd2AudioChannelsType = AudioChannelsType.mono;
        private const double DefaultBitRateKb = 256.0;
        private const double DefaultSampleRateKb = 48.0;
        private AudioChannelsType channels;
        private bool hasChanged;
        private double bitRateKb = DefaultBitRateKb;
        private double sampleRateKb = DefaultSampleRateKb;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioSettings" /> class.
        /// </summary>
        /// <param name="isEditable">
        /// If set to true indicates that this instance will be used for editing purposes and the ItemsSource bindings
        /// will be allowed to update the AudioSettings via two-way binding.
        /// If set to false will not be editable via two-way binding (e.g. can only change this via the methods within)
        /// and all methods will return default values.
        /// </param>
        public AudioSettings(bool isEditable = false)
        {
            this.IsEditable = isEditable;
            this.Left = new AudioChannel();
            this.Right = new AudioChannel();

            // Registers for ProductTypeChangedMessage so a product switch resets these settings to
            // that product's defaults.
            WeakReferenceMessenger.Default.RegisterAll(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the available channels.
        /// </summary>
        /// <value>
        /// A readonly collection of available channels.
        /// </value>
        public ReadOnlyCollection<AudioChannelsType> AvailableChannels { get; private set; }

        /// <summary>
        /// Gets or sets the bit rate kb.
        /// </summary>
        /// <value>
        /// The bit rate kb.
        /// </value>
        public double BitRateKb
        {
            get
            {
                // With channels off the bit rate always reads 128, whatever is stored.
                if (this.channels == AudioChannelsType.none)
                {
                    return 128;
                }

                // Non-editable instances always report the default 256, so edits made through the
                // setter on them are stored but never read back.
                return this.IsEditable ? this.bitRateKb : DefaultBitRateKb;
            }

            set
            {
                this.SetProperty(ref this.bitRateKb, value);
            }
        }

        /// <summary>
        /// Gets or sets the audio channels.
        /// </summary>
        /// <value>
        /// The audio channels.
        /// </value>
        public AudioChannelsType Channels
        {
            get
            {
                // HD1 always reports audio_int regardless of the stored channels, so the value set
                // by Reset only shows for other products.
                return this.SelectedProduct == ProductType.HD1 ? AudioChannelsType.audio_int : this.channels;
            }

            set
            {
                this.SetProperty(ref this.channels, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is editable.
        /// </summary>
        /// <value>
        ///     true if this instance is editable; otherwise, false.
        /// </value>
        public bool IsEditable { get; private set; }

        /// <summary>
        /// Gets the left channel.
        /// </summary>
        /// <value>
        /// The left channel.
        /// </value>
        public AudioChannel Left { get; private set; }

        /// <summary>
        /// Gets the right channel.
        /// </summary>
        /// <value>
        /// The right channel.
        /// </value>
        public AudioChannel Right { get; private set; }

        /// <summary>
        /// Gets the left channel.
        /// </summary>
        /// <value>
        /// The left channel.
        /// </value>
        public AudioChannel Internal => this.Left;

        /// <summary>
        /// Gets the right channel.
        /// </summary>
        /// <value>
        /// The right channel.
        /// </value>
        public AudioChannel External => this.Right;

        /// <summary>
        /// Gets or sets the sample rate in kb.
        /// </summary>
        /// <value>
        /// The sample rate kb.
        /// </value>
        public double SampleRateKb
        {
            get
            {
                return this.IsEditable ? this.sampleRateKb : DefaultSampleRateKb;
            }

            set
            {
                this.SetProperty(ref this.sampleRateKb, value);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance has changed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has changed; otherwise, <c>false</c>.
        /// </value>
        public bool HasChanged
        {
            get
            {
                // Changes in either channel count as changes to the whole audio settings.
                return this.hasChanged || this.Left.HasChanged || this.Right.HasChanged;
            }

            private set
            {
                this.hasChanged = value;
            }
        }

        #endregion

        private AudioChannelsType DefaultAudioChannelsType => this.SelectedProduct == ProductType.HD1
                                                                  ? DefaultHd1AudioChannelsType
                                                                  : DefaultHd2AudioChannelsType;

        private ProductType SelectedProduct
        {
            get
            {
                var productMessage = RequestProductMessage.Create();
                WeakReferenceMessenger.Default.Send(productMessage);
                return productMessage.Response;
            }
        }

        #region Methods

        /// <summary>
        /// Clears the has changed.
        /// </summary>
        public void ClearHasChanged()
        {
            this.HasChanged = false;

            this.Left.ClearHasChanged();
            this.Right.ClearHasChanged();
        }

        /// <summary>
        /// Resets this instance back to its default values.
        /// </summary>
        public void Reset()
        {
            this.BitRateKb = DefaultBitRateKb;
            // The available list must be rebuilt before Channels is assigned, so the UI offers
            // only choices supported by the current product.
            this.GetAvailableChannels(this.SelectedProduct);
            this.Channels = this.DefaultAudioChannelsType;

            // On HD1 the external channel gets null line level and the internal false; other
            // products use false on both.
            if (this.SelectedProduct == ProductType.HD1)
            {
                this.Internal.Reset(false);
                this.External.Reset(null);
            }
            else
            {
                this.Left.Reset(false);
                this.Right.Reset(false);
            }

            this.SampleRateKb = DefaultSampleRateKb;

            // Clears the flags on both channels too, so none of the assignments above count as
            // user edits.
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
        public Guid HasChangedIdentifier => Guid.Parse("{4E0B02DF-5E6B-4103-AAB6-89C18441FB51}");

        /// <inheritdoc />
        public event EventHandler<HasChangedEventArgs> OnHasChanged;

        #endregion

        #region Private Methods

        private void GetAvailableChannels(ProductType productType)
        {
            // Keeps only the enum values that IsEnumSupported accepts for the product. The list
            // stays null until Reset first runs.
            this.AvailableChannels = new ReadOnlyCollection<AudioChannelsType>(Enum.GetValues(typeof(AudioChannelsType)).Cast<AudioChannelsType>().Where(m => m.IsEnumSupported(productType)).ToList());
            this.RaisePropertyChanged(nameof(this.AvailableChannels));
        }

        #endregion

        #region IRecipient<ProductTypeChangedMessage>

        public void Receive(ProductTypeChangedMessage message)
        {
            // Any product change discards all current audio edits.
            this.Reset();
        }

        #endregion

        #endregion
    }
}
