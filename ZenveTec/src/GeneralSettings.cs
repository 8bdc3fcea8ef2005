/*
 * Extends the shared general settings model with product- and licence-dependent features: which
 * customer lock is supported, whether Ethernet and HDMI exist, and which settings sections are
 * offered. It listens on the weak-reference messenger for product changes. On each change it
 * recomputes those capabilities and the section list, then resets all settings. It also answers
 * two request messages, one about demo mode and one about the GNSS source. HasChanged and
 * ClearHasChanged gather dirty state across the child settings objects. IsOkToSave validates
 * against the scene canvas before a save and shows any errors in a message box.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Permissions;
using VBoxVideo.Shared.Messages;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec;

public class GeneralSettings : Settings.GeneralSettings, IRecipient<RequestIsDemonEnabledMessage>, IRecipient<CheckIsGnssSourceMessage>
{
    /// <summary>
    /// The base constructor receives the design-mode flag, read from the default metadata of
    /// IsInDesignModeProperty, along with the OBD and GNSS2 licence results and newly built child
    /// settings. The OBD check is repeated for each child that takes it.
    /// </summary>
    public GeneralSettings() : base( (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata( typeof( DependencyObject ) ).DefaultValue, RegisteredFunctions.IsRegistered( Racelogic.Permissions.RegisteredFunction.Obd ), RegisteredFunctions.IsRegistered( Racelogic.Permissions.RegisteredFunction.Gnss2 ), new BluetoothSettings(), new LoggingSettings(RegisteredFunctions.IsRegistered( Racelogic.Permissions.RegisteredFunction.Obd )), new VbControllerSettings(RegisteredFunctions.IsRegistered( Racelogic.Permissions.RegisteredFunction.Obd ), RegisteredFunctions.IsRegistered(Racelogic.Permissions.RegisteredFunction.Gnss2)), new VBoxSettings( RegisteredFunctions.IsRegistered( Racelogic.Permissions.RegisteredFunction.Obd ) ), new VideoSettings( RegisteredFunctions.IsRegistered( Racelogic.Permissions.RegisteredFunction.Obd ), true ), null )
    {
        RegisteredFunctions.IsRegistered( Racelogic.Permissions.RegisteredFunction.Obd );
        // HDMI is always supported here, so its settings are created for the current product
        // before the base links the HDMI and video settings together.
        SupportsHdmi = true;
        Hdmi = new HdmiSettings(UserSettings.SelectedProduct);
        base.SetupHdmiVideoInterdependency();

        // Runs the product-change handler once with the current product, so SupportedCustomer,
        // Ethernet and AvailableSections are filled before any message arrives. Outside design
        // mode this also calls Reset.
        OnSelectedProductChanged( this, ProductTypeChangedMessage.Create( UserSettings.SelectedProduct ) );
        // RegisterAll subscribes this instance to both request messages through its IRecipient
        // implementations. Product changes are registered separately, with a handler delegate.
        WeakReferenceMessenger.Default.RegisterAll( this );
        WeakReferenceMessenger.Default.Register<ProductTypeChangedMessage>( this, this.OnSelectedProductChanged );
    }

    public void Receive( RequestIsDemonEnabledMessage message )
    {
        // Replies true only while the active customer lock is DormevioDemon.
        message.Reply( Customer == CustomerLock.DormevioDemon );
    }
    
    #region Properties
    /// <summary>
    /// Gets the available sections.
    /// </summary>
    /// <value>
    /// The available sections.
    /// </value>
    public ReadOnlyCollection<GeneralSettingSection> AvailableSections { get; private set; }
    
    /// <summary>
    /// Gets or sets the supported customer.
    /// </summary>
    public CustomerLock SupportedCustomer { get; private set;}
    
    /// <summary>
    /// Gets or sets the customer.
    /// </summary>
    /// <value>
    /// The customer.
    /// </value>
    public CustomerLock Customer
    {
        get { return customer;}
        set
        {
            // Any value other than SupportedCustomer falls back to None, so only the one licensed
            // lock can be stored. For example, with SupportedCustomer at None, every assignment
            // stores None.
            if ( value != SupportedCustomer )
            {
                value = CustomerLock.None;
            }
            customer = value;
            base.RaisePropertyChanged( nameof( Customer ) );
        }
    }

    /// <inheritdoc />
    public override uint MinimumStationaryTimeBeforeResetSeconds
    {
        get
        {
            return base.MinimumStationaryTimeBeforeResetSeconds;
        }
        set
        {
            // Besides raising the notification, the setter marks this object dirty, so HasChanged
            // reports true until ClearHasChanged runs.
            base.MinimumStationaryTimeBeforeResetSeconds = value;
            RaisePropertyChanged("MinimumStationaryTimeBeforeResetSeconds");
            hasChanged = true;
        }
    }

    /// <summary>
    /// Gets the selected section.
    /// </summary>
    /// <value>
    /// The selected section.
    /// </value>
    public GeneralSettingSection SelectedSection
    {
        get
        {
            return this.selectedSection;
        }
        set
        {
            this.selectedSection = value;
            this.RaisePropertyChanged("SelectedSection");
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance supports Ethernet.
    /// </summary>
    /// <value>
    /// <c>true</c> if supports; otherwise, <c>false</c>.
    /// </value>
    public bool SupportsEthernet { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance supports HDMI.
    /// </summary>
    /// <value>
    /// <c>true</c> if supports; otherwise, <c>false</c>.
    /// </value>
    public bool SupportsHdmi { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance supports heart rate monitor.
    /// </summary>
    /// <value>
    /// <c>true</c> if [supports heart rate monitor]; otherwise, <c>false</c>.
    /// </value>
    public bool SupportsHeartRateMonitor
    {
        get
        {
            // Every product has the Bluetooth section, so every product can use the heart-rate
            // monitor.
            return UserSettings.SelectedProduct != ProductType.None;
        }
    }

    /// <inheritdoc />
    public override string UnitCfgSectionName
    {
        get
        {
            // Any active customer lock switches the unit configuration section to securecfg; with
            // no lock, the base section name is used.
            return this.Customer != CustomerLock.None ? "securecfg" : base.UnitCfgSectionName;
        }
    }

    /// <inheritdoc />
    public override string UnitCfgUserName => Customer.ConfigFileValue();

    #endregion


    #region IEditable Members

    /// <summary>
    /// Dirty flag for values held directly on this object; each child settings object tracks its
    /// own.
    /// </summary>
    private bool hasChanged;
    private CustomerLock customer;
    private GeneralSettingSection selectedSection;

    internal bool HasChanged
    {
        get
        {
            // True when this object or any listed child reports a change. Hdmi and Ethernet may be
            // null, and then count as unchanged.
            return hasChanged ||
                   Audio.HasChanged ||
                   BlueTooth.HasChanged ||
                   Gnss.HasChanged ||
                   Logging.HasChanged ||
                   Serial.HasChanged ||
                   VBox.HasChanged ||
                   Video.HasChanged ||
                   (Hdmi?.HasChanged ?? false) ||
                   (Ethernet?.HasChanged ?? false);
        }
        private set
        {
            hasChanged = value;
        }
    }

    private ProductType SelectedProduct
    {
        get
        {
            // The product is not stored here; it is requested over the messenger each time, and
            // the reply carried on the message is returned.
            var message = RequestProductMessage.Create();
            WeakReferenceMessenger.Default.Send( message );
            return message.Response;
        }
    }

    /// <inheritdoc />
    public override void Reset()
    {
        // Returns without resetting while Video is null. Otherwise the base resets first, and then
        // the customer lock and the selected section get their defaults.
        if (Video == null)
        {
            return;
        }

        base.Reset();

        Customer = CustomerLock.None;

        SelectedSection = GeneralSettingSection.Logging;

        // Cleared last, so the assignments made during the reset are not reported as changes.
        ClearHasChanged();
    }

    /// <inheritdoc />
    internal void ClearHasChanged()
    {
        // Clears this object's flag and then each child's flag; Hdmi and Ethernet are skipped when
        // null.
        HasChanged = false;
        Audio.ClearHasChanged();
        BlueTooth.ClearHasChanged();
        Gnss.ClearHasChanged();
        Logging.ClearHasChanged();
        Serial.ClearHasChanged();
        VbController.ClearHasChanged();
        VBox.ClearHasChanged();
        Video.ClearHasChanged();
        Hdmi?.ClearHasChanged();
        Ethernet?.ClearHasChanged();
    }

    #endregion

    #region IValidate Members

    internal bool IsOkToSave()
    {
        // Validation needs the scene canvas from the application resources. On failure, the errors
        // are listed one per line under a heading, and returning false blocks the save.
        var sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];

        if (!Validate(sceneCanvas, out var errors))
        {
            var sb = new StringBuilder();
            sb.AppendLine(Resources.UnableToSaveScene);
            sb.AppendLine();
            foreach (var error in errors)
            {
                sb.AppendLine(error);
            }

            // The message box is shown through the main window's dispatcher, so it runs on the UI
            // thread whichever thread calls this.
            Application.Current.MainWindow.Dispatcher.Invoke(() => ThemedMessageBox.Show(Application.Current.MainWindow, sb.ToString()));
            return false;
        }

        return true;
    }
    #endregion

    private List<GeneralSettingSection> GetAvailableSections()
    {
        var availableSections = new List<GeneralSettingSection>();

        // Sections are added in alphabetical order of their names, and every product (HD1 and
        // HD2) gets Audio and Bluetooth.
        if (SelectedProduct != ProductType.None)
        {
            availableSections.Add(GeneralSettingSection.Audio);
            availableSections.Add(GeneralSettingSection.Bluetooth);

        }

        // The Customer section appears only when the product and licences allow a customer lock.
        if ( SupportedCustomer != CustomerLock.None )
        {
            availableSections.Add( GeneralSettingSection.Customer );
        }
        
        if (SupportsEthernet)
        {
            availableSections.Add(GeneralSettingSection.Ethernet);
        }

        // GeoFencing and StaticTarget follow flags on the VBox settings, read at the moment the
        // list is built.
        if (VBox.AllowGeoFencing)
        {
            availableSections.Add(GeneralSettingSection.GeoFencing);
        }

        if (SupportsHdmi)
        {
            availableSections.Add(GeneralSettingSection.Hdmi);
        }

        // Logging, Serial, Smoothing and Video are added unconditionally.
        availableSections.Add(GeneralSettingSection.Logging);

        // The OBD licence check decides the Satellites section and also offers a second route to
        // the VbController section.
        var showSatellites = RegisteredFunctions.IsRegistered(Racelogic.Permissions.RegisteredFunction.Obd);
            
        if (showSatellites)
        {
            availableSections.Add(GeneralSettingSection.Satellites);
        }

        availableSections.Add(GeneralSettingSection.Serial);

        availableSections.Add(GeneralSettingSection.Smoothing);

        if (VBox.AllowStaticTargets)
        {
            availableSections.Add(GeneralSettingSection.StaticTarget);
        }

        // VbController needs a product, plus either an editable data source or the OBD licence.
        // With no product it is left out even when licensed.
        if (SelectedProduct != ProductType.None && (VbController.IsDataSourceEditable || showSatellites))
        {
            availableSections.Add(GeneralSettingSection.VbController);
        }

        availableSections.Add(GeneralSettingSection.Video);

        return availableSections;
    }

    private void OnSelectedProductChanged( object recipient, 
        ProductTypeChangedMessage message )
    {
        // Capabilities come from the product carried by the message, while GetAvailableSections
        // asks the messenger for the product on its own.
        this.SupportedCustomer = ZenveTec.Customer.GetSupportedCustomer( message.Value,
                                                                RegisteredFunctions.SupportedFunctions );
        
        this.SupportsEthernet = message.Value == ProductType.HD2 &&
                          RegisteredFunctions.IsRegistered(Racelogic.Permissions.RegisteredFunction.Ethernet);
        // For example, an HD2 with the Ethernet licence gets new EthernetSettings, while an HD1
        // gets null.
        this.Ethernet = SupportsEthernet ? new EthernetSettings() : null;

        // The list is rebuilt only after the flags it reads, SupportedCustomer and
        // SupportsEthernet, have been updated, so this order matters.
        this.AvailableSections = new ReadOnlyCollection<GeneralSettingSection>(GetAvailableSections());
        this.RaisePropertyChanged( nameof( this.AvailableSections ) );
            
        // Reset everything when the product changes, since most of the settings properties are different between the
        // VideoVBox and the ZenveTec
        if ((bool) DesignerProperties.IsInDesignModeProperty.GetMetadata( typeof( DependencyObject ) ).DefaultValue )
        {
            // In the designer the handler stops here, before Reset.
            return;
        }

        this.Reset( );
    }

    public void Receive(CheckIsGnssSourceMessage message)
    {
        // Replies true only when the VB controller takes its VBox data from GNSS.
        message.Reply( VbController.VBoxSource == VboxSourceType.GNSS );
    }
}
