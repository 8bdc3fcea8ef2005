using System.Collections.Generic;
using System.Xml.Linq;
using Racelogic.DataSource;
using Racelogic.DataSource.CanFd;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Load callbacks for the VideoVBoxSettings load
    /// </summary>
    public interface ILoadCallbacks
    {
        /// <summary>
        /// Calls the after the CAN files have been loaded
        /// </summary>
        /// <param name="canElement">Settings relating to CAN</param>
        /// <param name="vciBins">List of loaded VCI bins</param>
        /// <param name="newMultiplexorsByBus">CAN multiplexors organised by bus</param>
        /// <param name="sceneSettings">The scene settings</param>
        /// <param name="product">The product</param>
        void AfterCan(XElement canElement, List<VciBin> vciBins, Dictionary<int, List<CanSignal>> newMultiplexorsByBus, ISceneSettings sceneSettings, ProductType product);

        /// <summary>
        /// Calls when the data logger element is missing from unit config
        /// </summary>
        /// <param name="unitConfigElement">Unit config element</param>
        void OnDataLoggerMissing(XElement unitConfigElement);

        /// <summary>
        /// Calls after the bluetooth element may have been loaded. May not be loaded if the
        /// product is not supported. Bluetooth can be added to data logging 
        /// </summary>
        /// <param name="bluetoothElement">The bluetooth element</param>
        /// <param name="dataLoggerElement">overall data logger element</param>
        /// <param name="loggedObdSignals">signals to be logged</param>
        /// <param name="sceneSettings">The scene settings</param>
        void AfterBluetooth(XElement bluetoothElement, XElement dataLoggerElement, List<ObdSignal> loggedObdSignals, ISceneSettings sceneSettings);

        /// <summary>
        /// Called when a graphics element is loaded
        /// </summary>
        /// <param name="graphicsElement">The graphics element</param>
        /// <param name="vciBins">List of loaded VCI bins</param>
        void OnGraphicsElement(XElement graphicsElement, List<VciBin> vciBins);

        /// <summary>
        /// Called when the settings find an element which it does not know about 
        /// </summary>
        /// <param name="elementName">the name of the element</param>
        void OnUnrecognizedElement(string elementName);

        /// <summary>
        /// Creates the CAN signal.
        /// </summary>
        /// <param name="source">where the signal came from</param>
        /// <param name="sourceFile">source can file for the signal</param>
        /// <param name="signal">the signal from the can fd signal</param>
        /// <returns>The can signal</returns>
        CanSignal CreateCanSignal(CanOrBluetoothSourceType source, string sourceFile, CanFdFullSignal signal);

        /// <summary>
        /// Called when a VCI signal could not be resolved
        /// </summary>
        /// <param name="canChannel">The CAN channel</param>
        /// <param name="source">The source of the signal</param>
        /// <param name="canSettings">The CAN settings</param>
        /// <param name="product">The product</param>
        /// <returns>A value indicating whether the signal was handled</returns>
        bool OnUnresolvedVciSignal(CanFdFullSignal canChannel, string source, CanSettings canSettings, ProductType product);

        /// <summary>
        /// Called when the scene targets element is loaded
        /// </summary>
        /// <param name="targetsElement">The targets element</param>
        void OnSceneTargets(XElement targetsElement);

        /// <summary>
        /// Checks the permission for a secure scene configuration
        /// </summary>
        /// <param name="securecfgElement">The secure configuration element</param>
        /// <returns>A value indicating whether the configuration is permitted</returns>
        bool CheckSceneCfgPermission(XElement securecfgElement);

        /// <summary>
        /// Called when the scene video mappings element is loaded
        /// </summary>
        /// <param name="videoMappingsElement">The video mappings element</param>
        /// <param name="sceneSettings">The scene settings</param>
        /// <param name="warnings">The list of warnings</param>
        void OnSceneVideoMappings(XElement videoMappingsElement, ISceneSettings sceneSettings, List<string> warnings);

        /// <summary>
        /// Called when the scene graphics are loaded
        /// </summary>
        /// <param name="sceneElement">The scene element</param>
        void OnSceneGraphics(XElement sceneElement);

        /// <summary>
        /// Loads a data source
        /// </summary>
        /// <param name="source">The data source</param>
        /// <param name="elementType">The type of the element</param>
        /// <param name="vciBins">List of loaded VCI bins</param>
        /// <returns>The parameter properties</returns>
        IParameterProperties LoadDataSource(string source, ElementType elementType, List<VciBin> vciBins);
    }
}
