/*
 * Checks whether the VBox controller data source can work with the rest of the configuration
 * before settings are saved. IsOkToSave tests conditions only when the source is Fia. In that case
 * the CAN baud rate must be 1M, and the Bluetooth button, the heart rate monitor and OBD signals
 * must all be off. Each failed condition adds one line. If any condition failed, result is set to
 * false and the lines are added to the caller's error text under two headings.
 */
using System;
using System.Text;
using Racelogic.CanGateway;
using Racelogic.Core;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Contains VBox Controller settings
    /// </summary>
    public class VbControllerSettings : Settings.VbControllerSettings
    {
        internal VbControllerSettings(bool isEditable, bool canDisableVboxSigmaAutoDetect) : base(isEditable, true, true, canDisableVboxSigmaAutoDetect)
        {
        }

        /// <summary>
        /// This method only ever sets result to false and never sets it to true. Several checks can
        /// therefore share the same result and error, and the caller sees their combined outcome.
        /// </summary>
        public override void IsOkToSave(IBluetoothSettings bluetooth, SerialSettings serial, bool obdSignalsInUse, CanBaudRateType baudRate, bool isCanAcknowledgeChecked, bool isCanTerminationChecked, ref bool result, ref StringBuilder error)
        {
            StringBuilder localError = new StringBuilder();
            if (VBoxSource == VboxSourceType.Fia)
            {
                if (baudRate != CanBaudRateType.BAUD_1M)
                {
                    localError.AppendLine(VBoxSource == VboxSourceType.Fia ? string.Format(NotTranslated.FiaBaudRateRequired, CanBaudRateType.BAUD_1M.LocalisedString()) : string.Format(NotTranslated.VBoxCanBaudRateRequired, CanBaudRateType.BAUD_1M.LocalisedString()));
                }
                if (VBoxSource == VboxSourceType.Fia)
                {
                    if (bluetooth.IsButtonEnabled)
                    {
                        localError.AppendLine(NotTranslated.BluetoothButtonEnabled);
                    }
                    if (bluetooth.IsHeartRateMonitorEnabled)
                    {
                        localError.AppendLine(NotTranslated.HeartRateMonitorEnabled);
                    }
                    if (obdSignalsInUse)
                    {
                        localError.AppendLine(NotTranslated.ObdSignalsInUse);
                    }
                }
            }
            if (localError.Length > 0)
            {
                result = false;
                // Both headings are inserted at index 0, so the later insert ends up first. The
                // order is: controller heading, then data-source heading, then the individual
                // problems.
                localError.Insert(0, VBoxSource == VboxSourceType.Fia ? NotTranslated.UnableToSetFiaCanAsVBoxDataSource + Environment.NewLine : NotTranslated.UnableToSetVBoxCanAsVBoxDataSource + Environment.NewLine);
                localError.Insert(0, NotTranslated.VBoxControllerError + Environment.NewLine);
                // A blank line separates this block from messages that other checks have already
                // added.
                if (error.Length > 0)
                {
                    error.AppendLine();
                }
                error.AppendLine(localError.ToString());
            }
        }
    }
}
