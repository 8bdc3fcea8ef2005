/*
 * Extends the shared VBox settings with its own GeoFencing instance and keeps the geofencing
 * option in step with the selected product. The constructor tells the base whether the GeoFencing
 * and SimMode functions are registered. It also subscribes to ProductTypeChangedMessage through
 * the weak-reference messenger.
 */
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Core;
using ZenveTec.Properties;
using ZenveTec.Settings;
using ProductType = ZenveTec.Settings.ProductType;

namespace ZenveTec
{
    /// <summary>
    /// Contains VBox settings
    /// </summary>
    public class VBoxSettings : Settings.VBoxSettings, IRecipient<Settings.ProductTypeChangedMessage>
    {
        private GeoFencing geoFencingOverride = new GeoFencing();

        public VBoxSettings(bool isEditable = false) : base(isEditable, RegisteredFunctions.IsRegistered(Racelogic.Permissions.RegisteredFunction.GeoFencing), RegisteredFunctions.IsRegistered(Racelogic.Permissions.RegisteredFunction.SimMode))
        {
            // RegisterAll subscribes this object for every IRecipient interface it implements. The
            // messenger keeps only a weak reference, so the subscription alone does not keep these
            // settings alive.
            WeakReferenceMessenger.Default.RegisterAll(this);
        }

        public void Receive(Settings.ProductTypeChangedMessage message)
        {
            // Geofencing is allowed only for the HD2 product and only when the feature is
            // registered.
            UpdateAllowGeoFencing(message.Value == ProductType.HD2 && RegisteredFunctions.IsRegistered(Racelogic.Permissions.RegisteredFunction.GeoFencing));
            this.Reset();
        }

        /// <summary>
        /// Returns the instance created with this object, so its regions and commands persist
        /// across calls.
        /// </summary>
        public override Settings.GeoFencing GeoFencing => geoFencingOverride;
    }
}
