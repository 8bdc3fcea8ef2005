/*
 * Supplies the base load hooks that the shared scene-config loader calls while reading XML. Most
 * hooks are empty, and a few do real work against the scene settings. After the CAN element is
 * read, the signals staged in the loaded lists are moved into the live CAN settings, and only then
 * are the per-bus multiplexors applied, so that order must be kept. A scene channel whose source
 * names the vehicle database is resolved in several steps. The manufacturer, model and signal are
 * looked up in the database already held by the CAN settings, a copy of the matching database
 * signal is built, and it is added through CreateCanSignal, which subclasses can override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Racelogic.CanPackage;
using Racelogic.DataSource;
using Racelogic.DataSource.CanFd;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Base load-callback implementation - default no-op behaviour used on Android. The WPF app's WpfLoadCallbacks subclasses it and
    /// supplies the WPF-specific implementations (e.g. WPF CanSignal creation).
    /// </summary>
    public class DefaultLoadCallbacks : ILoadCallbacks
    {
        /// <summary>
        /// Copies the staged signals first, then sets multiplexors only for the bus keys whose list
        /// is non-null and holds at least one signal.
        /// </summary>
        public virtual void AfterCan(XElement canElement, List<VciBin> vciBins, Dictionary<int, List<CanSignal>> newMultiplexorsByBus,
            ISceneSettings sceneSettings, ProductType product)
        {
            CopyLoadedCanSignals(sceneSettings, product);

            // Set multiplexors after signals are copied
            if (newMultiplexorsByBus != null)
            {
                foreach (var pair in newMultiplexorsByBus)
                {
                    var multiplexors = pair.Value;
                    if (multiplexors == null || multiplexors.Count == 0)
                    {
                        continue;
                    }

                    // Key 0 selects the first CAN settings, and every other key, such as 1,
                    // selects CanSettings2. A null settings object is skipped by the
                    // null-conditional call.
                    var currentCanSettings = pair.Key == 0 ? sceneSettings.CanSettings : sceneSettings.CanSettings2;
                    currentCanSettings?.SetMultiplexors(multiplexors);
                }
            }
        }

        /// <summary>
        /// Moves the staged signals into the live signal lists. Each staging list is cleared after
        /// it is copied, so a later call does not add the same signals again. The second bus is
        /// moved only for HD1, so for other products LoadedCanSignals2 is left as it is.
        /// </summary>
        protected void CopyLoadedCanSignals(ISceneSettings sceneSettings, ProductType product)
        {
            foreach (var s in sceneSettings.LoadedCanSignals)
            {
                sceneSettings.CanSettings.Signals.Add(s);
            }
            
            sceneSettings.LoadedCanSignals.Clear();
            if (product == ProductType.HD1)
            {
                foreach (var s in sceneSettings.LoadedCanSignals2)
                {
                    sceneSettings.CanSettings2.Signals.Add(s);
                }
                
                sceneSettings.LoadedCanSignals2.Clear();
            }
        }

        public virtual void OnDataLoggerMissing(XElement unitConfigElement)
        {
        }

        public virtual void AfterBluetooth(XElement bluetoothElement,
            XElement dataLoggerElement,
            List<Racelogic.DataSource.ObdSignal> loggedObdSignals, ISceneSettings sceneSettings)
        {
            // The Bluetooth and data logger elements are not read here; only the logged OBD signal
            // list is used.
            AddLoggedObdSignals(loggedObdSignals, sceneSettings);
        }

        /// <summary>
        /// Appends each logged OBD signal to the scene's OBD list in list order, without removing
        /// anything that is already there.
        /// </summary>
        protected void AddLoggedObdSignals(List<Racelogic.DataSource.ObdSignal> loggedObdSignals, ISceneSettings sceneSettings)
        {
            foreach (var obdSig in loggedObdSignals)
            {
                sceneSettings.ObdSettings.Signals.Add(obdSig);
            }
        }

        public virtual void OnGraphicsElement(XElement graphicsElement, List<VciBin> vciBins)
        {
        }

        public virtual void OnUnrecognizedElement(string elementName)
        {
        }

        public virtual CanSignal CreateCanSignal(CanOrBluetoothSourceType source, string sourceFile, CanFdFullSignal signal)
        {
            // Wraps the signal in a plain CanSignal with the given source type and source file,
            // passing null as the last constructor argument. Both resolution methods below create
            // their signals through this method, so an override changes what they add.
            return new CanSignal(source, sourceFile, signal, null);
        }

        public virtual bool OnUnresolvedVciSignal(CanFdFullSignal canChannel, string source, CanSettings canSettings, ProductType product)
        {
            // source is in the form <VehicleDataBase>-><manufacturer>-><model>; resolve it against the Vehicle Database the scene config
            // loaded
            return source.StartsWith(CanOrBluetoothSourceType.VehicleDatabase.ToString() + "->") &&
                   ResolveVehicleDatabaseSignal(canChannel, source, canSettings);
        }

        /// <summary>
        /// Resolves the scene config's CAN signal against the Vehicle Database (the source was of the form VehicleDataBase->manufacturer->model)
        /// and adds the first signal whose name matches to the scene's CAN settings.
        /// </summary>
        protected virtual bool ResolveVehicleDatabaseSignal(CanFdFullSignal canChannel, string source, CanSettings canSettings)
        {
            // Without loaded database data there is nothing to search, so the signal stays
            // unresolved.
            if (canSettings.VehicleDataBase?.Data == null)
            {
                return false;
            }

            // "VehicleDatabase->M->N" splits into three parts: index 1 is the manufacturer, index
            // 2 is the model, and any further parts are ignored. Fewer than three parts means
            // there is no model name, so the method returns false.
            var parts = source.Split(new[] { "->" }, StringSplitOptions.None);
            if (parts.Length < 3)
            {
                return false;
            }

            var manufacturerName = parts[1];
            var modelName = parts[2];

            // Names are compared with ordinal, case-sensitive equality. Every manufacturer and
            // every model with a matching name is searched, in database order.
            var manufacturer = canSettings.VehicleDataBase.Data.Manufacturers.Where(m => string.Equals(m.Name, manufacturerName))
                .ToList();
            foreach (var man in manufacturer)
            {
                var model = man.Models.Where(m => string.Equals(m.Name, modelName)).ToList();
                foreach (var mod in model)
                {
                    // A database signal matches when its Type, cleaned with either flag value of
                    // RemoveInvalidXmlCharacters, equals the scene channel's name.
                    var sigs = mod.Signals.Where(sig =>
                        string.Equals(
                            CanSettings.RemoveInvalidXmlCharacters(sig.Type, false), canChannel.Name)
                        || string.Equals(CanSettings.RemoveInvalidXmlCharacters(sig.Type, true),
                            canChannel.Name)).ToList();
                    // Only the first match is used, because the method returns true inside the
                    // loop after adding one signal.
                    foreach (var databaseChannel in sigs)
                    {
                        // A fresh signal is built from the database entry instead of adding the
                        // database object itself. IdFormat and the encrypted data are set
                        // explicitly after Copy.
                        var cfs = new CanFdFullSignal();
                        cfs.Copy(databaseChannel);
                        cfs.IdFormat = databaseChannel.IdFormat;
                        if (databaseChannel.EncryptedData != null)
                        {
                            cfs.EncryptedData = databaseChannel.EncryptedData;
                        }

                        // The name always comes from the Type cleaned with false, so it can differ
                        // from the scene channel's name when the match was on the other cleaned
                        // form.
                        cfs.Name = CanSettings.RemoveInvalidXmlCharacters(databaseChannel.Type, false);
                        cfs.DataFrame.IsFlexibleDataRate = canChannel.DataFrame.IsFlexibleDataRate;

                        if (cfs.EncryptedData != null)
                        {
                            // When the encrypted data has at least one non-zero byte, scale,
                            // offset, maximum and minimum come from the scene channel. Otherwise
                            // the values copied from the database stay.
                            if (cfs.EncryptedData.Any(b => b != 0))
                            {
                                cfs.Scale = canChannel.Scale;
                                cfs.Offset = canChannel.Offset;
                                cfs.Maximum = canChannel.Maximum;
                                cfs.Minimum = canChannel.Minimum;
                            }
                        }

                        // The source file drops the leading vehicle-database part, giving "M->N"
                        // for "VehicleDatabase->M->N".
                        var sourceFile = manufacturerName + "->" + modelName;
                        var canSignal = this.CreateCanSignal(CanOrBluetoothSourceType.VehicleDatabase, sourceFile, cfs);
                        // Extended multiplexed signals get their basic multiplexor attached. It is
                        // null when the model has no matching one.
                        if (databaseChannel.MultiplexorType == MultiplexorType.Extended)
                        {
                            canSignal.MultiplexorSignal = this.FindMultiplexorSignalForVehicleDatabase(mod, cfs, sourceFile);
                        }

                        canSettings.Signals.Add(canSignal);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the basic multiplexor signal in a Vehicle Database model with the channel's identifier/extended flag and creates a CanSignal for it
        /// Returns null when there is none
        /// </summary>
        private CanSignal FindMultiplexorSignalForVehicleDatabase(Model model,
            CanFdFullSignal canChannel, string sourceFile)
        {
            // The candidates are the model's Normal multiplexor signals. Each is copied and
            // renamed before the comparison, and the first whose identifier and extended flag both
            // equal the channel's is returned.
            var sigs = model.Signals
                .Where(s => s.MultiplexorType == MultiplexorType.Normal)
                .ToList();

            foreach (var databaseChannel in sigs)
            {
                var cfs = new CanFdFullSignal();
                cfs.Copy(databaseChannel);
                if (databaseChannel.EncryptedData != null)
                {
                    cfs.EncryptedData = databaseChannel.EncryptedData;
                }

                cfs.Name = CanSettings.RemoveInvalidXmlCharacters(databaseChannel.Type, false);

                if (cfs.Identifier == canChannel.Identifier
                    && cfs.IsExtended == canChannel.IsExtended)
                {
                    return this.CreateCanSignal(CanOrBluetoothSourceType.VehicleDatabase, sourceFile, cfs);
                }
            }

            return null;
        }

        public virtual void OnSceneTargets(XElement targetsElement)
        {
        }

        public virtual bool CheckSceneCfgPermission(XElement securecfgElement)
        {
            // Every scene config is allowed to load here.
            return true;
        }

        public virtual void OnSceneVideoMappings(XElement videoMappingsElement,
            ISceneSettings sceneSettings, List<string> warnings)
        {
            // Delegates to the shared loader's VideoMappings routine, passing the warnings list
            // for it to fill.
            FileRoutines.Load.VideoMappings(videoMappingsElement, sceneSettings, warnings);
        }

        public virtual void OnSceneGraphics(XElement sceneElement)
        {
        }
        
        public virtual IParameterProperties LoadDataSource(string source, ElementType elementType, List<VciBin> vciBins)
        {
            // Null means no data source is produced for the element.
            return null;
        }
    }
}
