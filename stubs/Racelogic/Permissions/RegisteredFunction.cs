// Stand-in for the outside library's Racelogic.Permissions.RegisteredFunction (not served by any
// registry): the functions the code names; the default value stands for "no function needed".
namespace Racelogic.Permissions
{
    public enum RegisteredFunction
    {
        None,
        BAC,
        CanExportDbc,
        CanExportMessages,
        CanOutputUsesPlt,
        DodgeHemiDemon,
        Ethernet,
        Flags,
        FourcService,
        Gateway062Processor,
        GeoFencing,
        Gnss2,
        Obd,
        ProcessLidarQPlus,
        RaceCheckUnknownCANUnits,
        RaldeToAutomotiveLimitedEdition,
        RecordVideo,
        SimMode,
        SolderenRacingLimitedEdition,
        Source,
        TechnicalSupport,
        VBVHD_StopWatch,
        VBV_MaxChannels,
        VboxVideoConfiguration,
        ZenveTecSelrozoGr,
        ZenveTec_RangeElementLinearRange,
    }
}
