using System.Collections.Generic;
using System.Xml.Linq;
using Racelogic.DataSource;
using Racelogic.DataSource.CanFd;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Interface through which the shared VideoVbxHD load routines call out to platform-specific code that is not yet available in
    /// VideoVBox.Shared. The WPF app currently supplies a complete WPF-based implementation (<see cref="VBoxActions.WpfLoadCallbacks"/>); a desktop GUI
    /// will later supply one too
    /// </summary>
    public interface ILoadCallbacks
    {
        /// <summary>
        /// Called after the Can container element of a terminal's unit configuration has been processed. Creates
        /// CanSignal instances (instead of the base CanFdFullSignal) for each loaded signal, applying the platform signal
        /// type - which the WPF override also uses to update the CAN designer window UI. (No designer UI counterpart on
        /// non-WPF platforms yet.)
        /// </summary>
        void AfterCan(XElement canElement, List<VciBin> vciBins, Dictionary<int, List<CanSignal>> newMultiplexorsByBus, ISceneSettings sceneSettings,
            ProductType product);

        /// <summary>
        /// Called when a scene or terminal config has no DataLogger element, so the falling-back DataLogger XML is
        /// applied. The WPF override shows a warning dialogue first
        /// </summary>
        void OnDataLoggerMissing(XElement unitConfigElement);

        /// <summary>
        /// Performs platform-specific handling after the Bluetooth container element of a terminal's unit configuration has been
        /// processed - creating CanSignal instances for the logged OBD signals so the scene's OBD channels can populate their
        /// value lists
        /// </summary>
        void AfterBluetooth(XElement bluetoothElement, XElement dataLoggerElement, List<Racelogic.DataSource.ObdSignal> loggedObdSignals,
            ISceneSettings sceneSettings);

        /// <summary>
        /// Called for the Graphics element of a scene or terminal config. The WPF override populates the scene's images / text elements
        /// </summary>
        void OnGraphicsElement(XElement graphicsElement, List<VciBin> vciBins);

        /// <summary>
        /// Called for an element name that the shared routines do not recognise (no-op default; the WPF override logs the
        /// unhandled element and shows a dialog once)
        /// </summary>
        void OnUnrecognizedElement(string elementName);

        /// <summary>
        /// Platform-specific CanSignal creation. Returns a base CanFdFullSignal on Android, and a CanSignal on WPF
        /// </summary>
        CanSignal CreateCanSignal(CanOrBluetoothSourceType source, string sourceFile, CanFdFullSignal signal);

        /// <summary>
        /// Called when a signal channel references a CAN signal defined in a Vehicle Database (a source of the form
        /// "&lt;VehicleDataBase&gt;->..."). Returns true if it handled/resolved the source itself (WPF - it resolves against
        /// the loaded vehicle database and falls back to a placeholder), or false to let CopyLoadedCanSignals fall back to
        /// a name search of the scene's CAN settings (Android - matching legacy behaviour)
        /// </summary>
        bool OnUnresolvedVciSignal(CanFdFullSignal canChannel, string source, CanSettings canSettings, ProductType product);

        /// <summary>
        /// Called for the Targets element of a scene, for the WPF app to
        /// clear the signal transmission state of loaded CAN signals.
        /// </summary>
        void OnSceneTargets(XElement targetsElement);

        /// <summary>
        /// Checks whether the App can load the scene config file, e.g. whether a licensed product or is it running within Android. The WPF
        /// app checks a licence. Android always returns true
        /// </summary>
        bool CheckSceneCfgPermission(XElement securecfgElement);

        /// <summary>
        /// Loads the video mappings of a scene - each VCI's current resolution (and video settings) mapped onto each camera. Shared enough to
        /// keep in VideoVBox.Shared, but it references XML_XPath_Strings and the AddAlternateDisplay/AddAlternativeVideo setters that still
        /// live in the WPF app, so the platform supplies it via this callback
        /// </summary>
        void OnSceneVideoMappings(XElement videoMappingsElement, ISceneSettings sceneSettings, List<string> warnings);

        /// <summary>
        /// Called for the Graphics element of a scene or terminal config. The WPF app populates the scene's images / fonts
        /// </summary>
        void OnSceneGraphics(XElement sceneElement);
        
        /// <summary>
        /// Turns a stored datasource string into parameter properties for the given element type;
        /// the default implementation returns null, so callers must cope with a null result.
        /// </summary>
        IParameterProperties LoadDataSource(string source, ElementType elementType, List<VciBin> vciBins);
    }
}
