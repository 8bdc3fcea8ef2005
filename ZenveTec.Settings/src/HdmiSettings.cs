#nullable enable
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Racelogic.CanPackage;
using Racelogic.Utilities;
using Racelogic.Utilities.Win;
using CommunityToolkit.Mvvm.Messaging;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Hdmi Settings
    ///</summary>
    public class HdmiSettings : BasePropertyChanged, IRecipient<ProductTypeChangedMessage>
    {
        #region Instance Variables

        /// <summary>
        /// The Mode Instance Variable
        ///</summary>
        private HdmiMode mode;

        /// <summary>
        /// The is audio enabled 
        /// </summary>
        private bool isAudioEnabled = true;

        /// <summary>
        /// The is hdmi enabled 
        /// </summary>
        private bool isHdmiEnabled = true;

        #endregion
        
        /// <summary>
        /// Initializes a new instance of the HdmiSettings class.
        /// </summary>
        /// <param name="product">What product to show modes for.</param>
        public HdmiSettings(ProductType product)
        {
            // Modes are filtered before registering, so AvailableModes is already populated when
            // the first product change message can arrive.
            GetAvailableModes(product);
            // RegisterAll subscribes this instance to ProductTypeChangedMessage; the weak
            // messenger holds no strong reference, so registration alone does not keep the object
            // alive.
            WeakReferenceMessenger.Default.RegisterAll(this);
        }

        #region Properties

        /// <summary>
        /// Gets a value indicating whether The HasChanged Property
        ///</summary>
        public bool HasChanged { get; private set; }

        /// <summary>
        /// Gets a value indicating whether is audio enabled 
        /// </summary>
        public bool IsAudioEnabled 
        { 
            get => isAudioEnabled; 
            set
            {
                // Only a real change marks the settings dirty; assigning the same value neither
                // raises PropertyChanged nor sets HasChanged.
                if (isAudioEnabled != value)
                {
                    isAudioEnabled = value;
                    RaisePropertyChanged();
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is hdmi enabled 
        /// </summary>
        public bool IsHdmiEnabled 
        { 
            get => isHdmiEnabled; 
            set
            {
                // Unlike the other setters this one always raises PropertyChanged and never
                // touches HasChanged, so toggling it alone does not make the settings dirty.
                isHdmiEnabled = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets The Mode Property
        ///</summary>
        public HdmiMode Mode
        {
            get { return mode; }
            set
            {
                if (mode != value)
                {
                    mode = value;
                    RaisePropertyChanged();
                    HasChanged = true;
                    // Audio follows the mode: only dm8148 and full turn it on, every other mode
                    // turns it off, so picking a mode overrides any earlier IsAudioEnabled choice.
                    if (value == HdmiMode.dm8148 || value == HdmiMode.full)
                    {
                        IsAudioEnabled = true;
                    }
                    else
                    {
                        IsAudioEnabled = false;
                    }
                }

                // Sent on every assignment, even when the mode is unchanged, so listeners are told
                // again whether HDMI output is on; any mode other than off counts as enabled.
                WeakReferenceMessenger.Default.Send(HdmiEnabledMessage.Create(value != HdmiMode.off));
            }
        }

        /// <summary>
        /// Gets the available modes based on the current product.
        /// </summary>
        public ReadOnlyCollection<HdmiMode> AvailableModes { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Clear the HasChanged Flag.
        /// </summary>
        public void ClearHasChanged()
        {
            HasChanged = false;
        }

        /// <summary>
        /// Reset the Hdmi Settings to Default.
        /// </summary>
        public void Reset()
        {
            IsAudioEnabled = true;
            // Setting off after audio forces IsAudioEnabled back to false when the mode actually
            // changes, so the net default is audio off unless the mode was already off.
            Mode = HdmiMode.off;
            // Cleared last because the setters above mark the settings dirty.
            ClearHasChanged();
        }

        private void GetAvailableModes(ProductType productType)
        {
            // Keeps only enum values that report support for the product; an unsupported product
            // gives an empty list rather than an error.
            AvailableModes = new ReadOnlyCollection<HdmiMode>(Enum.GetValues(typeof(HdmiMode))
                .Cast<HdmiMode>().Where(m => m.IsEnumSupported(productType)).ToList());
            RaisePropertyChanged(nameof(AvailableModes));
        }
        #endregion

        /// <inheritdoc />
        public void Receive(ProductTypeChangedMessage message)
        {
            // Only the list of choices is rebuilt; the current Mode is left as it is even if the
            // new product no longer offers it.
            GetAvailableModes(message.Value);
        }
    }
}
