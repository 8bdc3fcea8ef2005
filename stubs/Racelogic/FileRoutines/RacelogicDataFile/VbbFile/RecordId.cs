// Stand-in for the outside library's Racelogic.FileRoutines.RacelogicDataFile.VbbFile.RecordId (not served by any registry).
// The kind of record in a logged data file, here the CAN bus and CAN FD signal records.
namespace Racelogic.FileRoutines.RacelogicDataFile.VbbFile
{
    public enum RecordId
    {
        CanBusConfigurable,
        CanBusVideoDash1,
        CanBusVideoDash2,
        CanFdSignalValues,
        CanFdSignalValuesWithInterp,
    }
}
