// Stand-in for the outside library's Racelogic.WPF.Controls.CAN.Messages.SetSupportedIdFormatMessage (not served by any registry).
// Tells the CAN controls which identifier formats a bus (by its record id) supports.
using System.Collections.Generic;
using Racelogic.DataSource.CanFd;
using Racelogic.FileRoutines.RacelogicDataFile.VbbFile;

namespace Racelogic.WPF.Controls.CAN.Messages
{
    public sealed class SetSupportedIdFormatMessage
    {
        private SetSupportedIdFormatMessage(RecordId busId, List<IdFormatType> formats)
        {
            BusId = busId;
            Formats = formats ?? new List<IdFormatType>();
        }

        /// <summary>The bus the formats are for.</summary>
        public RecordId BusId { get; }

        /// <summary>The identifier formats the bus supports.</summary>
        public List<IdFormatType> Formats { get; }

        public static SetSupportedIdFormatMessage Create(RecordId busId, List<IdFormatType> formats)
        {
            return new SetSupportedIdFormatMessage(busId, formats);
        }
    }
}
