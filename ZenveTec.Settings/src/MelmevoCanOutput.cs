using System;
using System.Runtime.CompilerServices;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Very similar to CanSignal can's that have been added when logging, except Melmevo CAN output's have settings only.
    /// </summary>
    public class MelmevoCanOutput : BasePropertyChanged
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MelmevoCanOutput"/> class.
        /// </summary>
        /// <param name="identifier">The melmevo can output identifier.</param>
        /// <param name="isExtended">The melmevo can output is extended.</param>
        /// <param name="isEnabled">The melmevo can output is enabled.</param>
        public MelmevoCanOutput(uint identifier, bool isExtended, bool isEnabled)
        {
            // Reset runs the property setters, which raise change events, then clears HasChanged
            // so a new output starts unchanged.
            Reset(identifier, isExtended, isEnabled);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the extended identifier.
        /// </summary>
        public uint ExtendedIdentifier
        {
            get
            {
                if (IsExtended == false)
                {
                    return Identifier;
                }

                // Sets the top bit to mark an extended identifier: 0x7E0 extended gives
                // 0x800007E0; standard identifiers come back as they are.
                return Identifier | 0x80000000;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has changed.
        /// </summary>
        /// <value><c>true</c> if this instance has changed; otherwise, <c>false</c>.</value>
        public bool HasChanged
        {
            get
            {
                return hasChanged;
            }

            private set
            {
                hasChanged = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                SetProperty(ref isEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is extended.
        /// </summary>
        /// <value><c>true</c> if this instance is extended; otherwise, <c>false</c>.</value>
        public bool IsExtended
        {
            get
            {
                return isExtended;
            }

            set
            {
                SetProperty(ref isExtended, value);
            }
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public uint Identifier
        {
            get
            {
                return identifier;
            }

            set
            {
                SetProperty(ref identifier, value);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>This resets HasChanged.</summary>
        public void ClearHasChanged()
        {
            HasChanged = false;
        }

        /// <summary>
        /// reset raselogic can.
        /// </summary>
        /// <param name="identifier">new id.</param>
        /// <param name="isExtended">is extended flag.</param>
        /// <param name="isEnabled">is enabled.</param>
        public void Reset(uint identifier, bool isExtended, bool isEnabled)
        {
            Identifier = identifier;
            IsExtended = isExtended;
            IsEnabled = isEnabled;

            HasChanged = false;
        }

        /// <summary>
        /// This method sets a property and an event is raised.
        /// </summary>
        /// <typeparam name="T">The type of property.</typeparam>
        /// <param name="property">Property to set.</param>
        /// <param name="value">Value to set the property to.</param>
        /// <param name="propertyName">The name of the property.</param>
        private void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            // A new value equal to the old one does nothing, so no event is raised and HasChanged
            // is left as it is.
            if (!value.Equals(property))
            {
                // Raised before the assignment, so handlers receive the old value as text.
                OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property.ToString()));

                property = value;
                RaisePropertyChanged(propertyName);

                HasChanged = true;
            }
        }

        #endregion Methods


        #region Fields

        /// <summary>
        /// A new value is made for each instance and never changes, so it tells outputs apart even
        /// with equal settings.
        /// </summary>
        private System.Guid hasChangedIdentifier = System.Guid.NewGuid();
        private bool hasChanged = false;
        private uint identifier;
        private bool isEnabled;
        private bool isExtended;

        #endregion Fields

        public System.Guid HasChangedIdentifier { get { return hasChangedIdentifier; } }

        public event System.EventHandler<HasChangedEventArgs> OnHasChanged;
    }
}
