using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using Messenger = CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger;
using Racelogic.CanPackage;
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.DataSource;
using VBoxVideo.Can.Messages;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Handles the data that is required for the Vehicle ECU database
    /// Visually displayed in a <see cref="VehicleModelView"/>
    /// </summary>
    public class VehicleEcuDataBase : ZenveTec.Settings.VehicleEcuDataBase
    {
        private string connectionDetails;
        private Manufacturer selectedManufacturer;
        private Model selectedModel;
        private string signalNotes;
        private CanSettings _canSettings;

        /// <summary>
        /// Runs the base constructor first, so the database format is chosen before any field here
        /// is set. An explicit format wins; otherwise the preferred version is requested over the
        /// messenger.
        /// </summary>
        internal VehicleEcuDataBase(CanSettings cansettings, int? specificEcuDatabaseFormat = null)
            : base(true, "", specificEcuDatabaseFormat ?? CheckForExpectedDatabaseFormat())
        {
            ShowLargeImage = new Racelogic.Core.Win.RacelogicCommand(ExecuteShowLargeImage, CanShowLargeImage);
            _canSettings = cansettings;
            // The registration holds this instance as recipient, so it keeps answering signal
            // lookups until it is unregistered.
            Messenger.Default.Register<VehicleEcuDataBase, RequestMatchingCanSignalsMessage>(this, (r, m) => r.HandleMessage(m));
        }

        /// <summary>
        /// Returns whatever a messenger handler wrote into the message. If no handler is
        /// registered, the value stays at its default.
        /// </summary>
        private static int? CheckForExpectedDatabaseFormat()
        {
            var message = new RequestPreferredVehicleEcuDatabaseVersionMessage();
            Messenger.Default.Send(message);
            return message.PreferredVersion;
        }

        /// <summary>
        /// Same request/reply pattern as above: a handler fills in the path on the message during
        /// Send.
        /// </summary>
        private static string CheckForEcuPath()
        {
            var message = new RequestVehicleEcuDatabaseMessage();
            Messenger.Default.Send(message);
            return message.EcuDatabasePath;
        }

        /// <summary>
        /// Gets the connection details of the chosen model
        /// </summary>
        public string ConnectionDetails
        {
            get
            {
                return connectionDetails;
            }

            private set
            {
                connectionDetails = value;
                RaisePropertyChanged(nameof(ConnectionDetails));
            }
        }

        /// <summary>
        /// Gets the list of image source with corresponding caption
        /// </summary>
        public ReadOnlyCollection<Tuple<string, ImageSource, string>> ConnectionImages { get; private set; }

        /// <summary>
        /// Gets and sets the selected manufacturer
        /// </summary>
        public Manufacturer SelectedManufacturer
        {
            get
            {
                return selectedManufacturer;
            }

            // Changing the manufacturer always resets the model, to its first one or to null when
            // it has none, so the model never belongs to another manufacturer.
            set
            {
                selectedManufacturer = value;
                RaisePropertyChanged(nameof(SelectedManufacturer));
                if (value != null)
                {
                    SelectedModel = value.Models.Count > 0 ? value.Models[0] : null;
                }
                else
                {
                    SelectedModel = null;
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected model
        /// </summary>
        public Model SelectedModel
        {
            get
            {
                return selectedModel;
            }

            // The field is assigned before any other work, because the loops below read
            // SelectedModel and SelectedManufacturer to build the "Manufacturer->Model" source
            // key.
            set
            {
                selectedModel = value;
                // Starts empty so a null model or a model without images still gives an empty,
                // non-null ConnectionImages.
                var imageSourceList = new List<Tuple<string, ImageSource, string>>();
                RaisePropertyChanged(nameof(SelectedModel));
                if (value != null)
                {
                    ConnectionDetails = selectedModel.ConnectionDetails;
                    if (value.Images != null && value.Images.Count > 0)
                    {
                        imageSourceList = new List<Tuple<string, ImageSource, string>>(value.Images.Count);
                        for (int i = 0; i < value.Images.Count; i++)
                        {
                            // An image with no matching URL entry gets a null link, which
                            // CanShowLargeImage rejects.
                            string imageUrl = (value.ImageURLs != null && i < value.ImageURLs.Count) ? value.ImageURLs[i] : null;
                            imageSourceList.Add(new Tuple<string, ImageSource, string>(value.Images[i], ZenveTec.Settings.Helper.GetImageSourceWithFallback(Path.Combine(CANPackage.PackageLocation, "Images", value.Images[i])), imageUrl));
                        }
                    }

                    // A BaudRate value not listed here leaves the CAN speed unchanged.
                    switch (value.BaudRate)
                    {
                        case BaudRate._125K:
                            _canSettings.BaudRate = Racelogic.CanGateway.CanBaudRateType._125k;
                            break;
                        case BaudRate._1M:
                            _canSettings.BaudRate = Racelogic.CanGateway.CanBaudRateType._1M;
                            break;
                        case BaudRate._250K:
                            _canSettings.BaudRate = Racelogic.CanGateway.CanBaudRateType._250k;
                            break;
                        case BaudRate._500K:
                            _canSettings.BaudRate = Racelogic.CanGateway.CanBaudRateType._500k;
                            break;
                    }
                    // Only non-multiplexor signals go into the visible list. Multiplexors are kept
                    // apart and only linked to from multiplexed signals.
                    var data = new List<CanDataBaseSignal>(value.Signals.Count);
                    var multiplexors = new List<ZenveTec.Settings.CanSignal>(); //store all multiplexors so can reference signal objects
                    var multiplexedSignals = new List<CanDataBaseSignal>(); //store multiplexed signals so can refer to their multiplexors

                    foreach (var item in value.Signals)
                    { // Start by loading in the signals from the database
                      // This will fix an issue where if the Unit contains an Xml invalid character such as Ω, Ω is stored in the database,
                      // then when migrated to version 11 the database tries to create a sigfile with unit Ω, but as Ω is an illegal character
                      // in xml, it stops the sigfile from being written, and therefore any corresponding multiplexed signals.
                        item.Units = CanSettings.RemoveInvalidXmlCharacters(item.Units, false);

                        // Validate that Maximum is not less than Minimum on each signal
                        // This will occur if a database has incorrectly entered values, therefore an Exception
                        // should not need to be thrown.
                        if (item.Maximum < item.Minimum)
                        {
                            item.Maximum = item.Minimum;
                        }

                        if (item.MultiplexorType == Racelogic.DataSource.MultiplexorType.Multiplexor)
                        {
                            var dataBaseSignal = new CanFullSignal();
                            dataBaseSignal.Copy(item);
                            if (item != null && item.EncryptedData != null)
                            {
                                dataBaseSignal.EncryptedData = item.EncryptedData;
                            }

                            dataBaseSignal.Name = CanSettings.RemoveInvalidXmlCharacters(item.Type, false);
                            // The source key is made of the two names joined by "->", for example
                            // "Make->Model". SelectedSignalChanged splits on that separator and
                            // needs exactly two parts.
                            multiplexors.Add(new CanSignal(CanOrBluetoothSourceType.VehicleDatabase, SelectedManufacturer.Name + "->" + SelectedModel.Name, dataBaseSignal, null));
                        }
                        else
                        {
                            var dataBaseSignal = new CanFullSignal();
                            dataBaseSignal.Copy(item);
                            if (item != null && item.EncryptedData != null)
                            {
                                dataBaseSignal.EncryptedData = item.EncryptedData;
                            }

                            dataBaseSignal.Name = CanSettings.RemoveInvalidXmlCharacters(item.Type, false);
                            // The name is cleaned the same way as the logged signal names, so the
                            // match below compares like with like.
                            data.Add(new CanDataBaseSignal(dataBaseSignal, CanOrBluetoothSourceType.VehicleDatabase, SelectedManufacturer.Name + "->" + SelectedModel.Name, false));
                            if (item.MultiplexorType == Racelogic.DataSource.MultiplexorType.Multiplexed)
                            {
                                multiplexedSignals.Add(data[data.Count - 1]);
                            }
                        }

                        // Look to see if this signal is already being logged by a CAN Vehicle option;
                        // a multiplexor has no entry in data to mark
                        foreach (var signalsMatch in _canSettings.Signals.Where(s => item.MultiplexorType != Racelogic.DataSource.MultiplexorType.Multiplexor &&
                            s.Source == CanOrBluetoothSourceType.VehicleDatabase &&
                            string.Equals(s.SourceFile, SelectedManufacturer.Name + "->" + SelectedModel.Name) &&
                            string.Equals(s.Name, CanSettings.RemoveInvalidXmlCharacters(item.Type, false)))) // check for match and mark database entry for logging
                        {
                            data[data.Count - 1].Log = true;
                        }
                    }

                    if (multiplexedSignals.Count > 0 && multiplexors.Count > 0)
                    {
                        //Matches up the multiplexor signals to its mutliplexed
                        foreach (var signalMultiplexed in multiplexedSignals)
                        {
                            // A multiplexed signal is linked to the first multiplexor with the
                            // same identifier and the same extended flag. Any later matches are
                            // ignored.
                            foreach (var signalMultiplexor in multiplexors.Where(m => m.Signal.Identifier == signalMultiplexed.Signal.Identifier && m.Signal.IsExtended == signalMultiplexed.Signal.IsExtended))
                            {
                                signalMultiplexed.MultiplexorSignal = signalMultiplexor.Signal;
                                break;
                            }
                        }
                    }

                    Signals = new ReadOnlyCollection<CanDataBaseSignal>(data);
                    RaisePropertyChanged(nameof(Signals));

                    //Add in the multiplexors that are being logged but are not part of the CAN database selected
                    bool multiplexorFound = false;
                    // Keeps the multiplexors of logged multiplexed signals from other models.
                    // Without this, SetMultiplexors would drop them.
                    foreach (var signal in _canSettings.Signals.Where(s => s.MultiplexorType == Racelogic.DataSource.MultiplexorType.Multiplexed))
                    {
                        multiplexorFound = false;
                        foreach (var multiplexor in multiplexors.Where(m => signal.MultiplexorSignal != null && m.Signal.Equals(signal.MultiplexorSignal.Signal)))
                        {
                            multiplexorFound = true;
                            break;
                        }

                        if (!multiplexorFound && signal.MultiplexorSignal != null)
                        {
                            multiplexors.Add(new CanSignal((ZenveTec.Settings.CanSignal)signal.MultiplexorSignal?.Clone()));
                        }
                    }

                    //Keep multiplexors in CANSettings if not part of the DBC signal list
                    for (int i = _canSettings.MultiplexorSignals.Count - 1; i >= 0; i--)
                    {
                        multiplexorFound = false;
                        foreach (var multiplexor in multiplexors.Where(m => m.Signal.Equals(_canSettings.MultiplexorSignals[i].Signal)))
                        {
                            multiplexorFound = true;
                            break;
                        }

                        if (!multiplexorFound)
                        {
                            multiplexors.Insert(0, _canSettings.MultiplexorSignals[i]);
                        }
                    }

                    // The merged list holds this model's multiplexors plus every multiplexor
                    // already in use, so the logged signals keep their references.
                    _canSettings.SetMultiplexors(multiplexors);

                    multiplexedSignals = null;
                    multiplexors = null;
                    data = null;
                }
                else
                {
                    ConnectionDetails = null;
                    Signals = null;
                    RaisePropertyChanged(nameof(Signals));
                }

                // Always replaced, even when there are no images, so the view never shows pictures
                // from the previous model.
                ConnectionImages = new ReadOnlyCollection<Tuple<string, ImageSource, string>>(imageSourceList);
                RaisePropertyChanged(nameof(ConnectionImages));

                imageSourceList = null;
            }
        }

        /// <summary>
        /// Gets an <see cref="ICommand"/> for showing an large image
        /// </summary>
        public ICommand ShowLargeImage { get; private set; }

        /// <summary>
        /// Gets the selected signal notes
        /// </summary>
        public string SignalNotes
        {
            get
            {
                return signalNotes;
            }

            private set
            {
                signalNotes = value;
                RaisePropertyChanged(nameof(SignalNotes));
            }
        }

        /// <summary>
        /// Gets the list of CAN signals for the chosen ECU Database
        /// </summary>
        public ReadOnlyCollection<CanDataBaseSignal> Signals { get; private set; }

        /// <summary>
        /// Handles the method call to show the signal notes
        /// </summary>
        /// <param name="signal">The selected CAN signal</param>
        internal void SelectedSignalChanged(CanSignal signal)
        {
            // Stays empty when the signal is null, is not a CAN vehicle signal, has a malformed
            // source key, or has no database match.
            string notes = string.Empty;
            if (signal != null && signal.Source == CanOrBluetoothSourceType.VehicleDatabase)
            {
                string[] details = signal.SourceFile.Split(new string[] { "->" }, StringSplitOptions.None);
                if (details.Length == 2)
                {
                    // Each loop stops at its first match: first manufacturer, then first model,
                    // then first signal with that name.
                    foreach (var manufacturer in Data.Manufacturers.Where(man => string.Equals(man.Name, details[0])))
                    {
                        foreach (var model in manufacturer.Models.Where(mod => string.Equals(mod.Name, details[1])))
                        {
                            foreach (var dbSignal in model.Signals.Where(s => string.Equals(CanSettings.RemoveInvalidXmlCharacters(s.Type, false), signal.Name)))
                            {
                                notes = dbSignal.Notes;
                                break;
                            }

                            break;
                        }

                        break;
                    }
                }
            }

            this.SignalNotes = notes;
        }

        /// <summary>
        /// Determines whether this instance show large image can execute
        /// </summary>
        /// <param name="param">The hyperlink</param>
        /// <returns>Only if the hyperlink is set</returns>
        private bool CanShowLargeImage(object param)
        {
            // Only a non-blank string parameter enables the command.
            return !string.IsNullOrWhiteSpace(param as string);
        }

        /// <summary>
        /// Executes show the large image
        /// </summary>
        /// <param name="param">The hyperlink</param>
        private void ExecuteShowLargeImage(object param)
        {
            // Opens the link with the shell's default handler for that URL or path.
            Process.Start(param as string);
        }

        private void HandleMessage(RequestMatchingCanSignalsMessage message)
        {
            // Answers the lookup by writing into the message. A null database gives an empty list.
            // The signal name is compared after the same invalid-XML-character removal used when
            // the list was built.
            message.MatchingSignals = Data?.Manufacturers?.Where(manufacturer => string.Equals(manufacturer.Name, message.ManufacturerName))
                .SelectMany(manufacturer => manufacturer.Models?.Where(model => string.Equals(model.Name, message.ModelName))
                .SelectMany(model => model.Signals?.Where(signal => string.Equals(CanSettings.RemoveInvalidXmlCharacters(signal.Type, false), message.SignalName))))
                .ToList() ?? new List<Signal>();
        }
    }
}
