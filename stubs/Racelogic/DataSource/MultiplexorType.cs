// Stand-in for the outside library's Racelogic.DataSource.MultiplexorType (not served by any registry).
// A CAN signal's part in multiplexing. Normal, NotMultiplexed and NotAMultiplexor are other names for None,
// Extended, MultiplexedSignal, SignalValue and Signal for Multiplexed. Zero is left for "not set": a signal is made
// with None.
namespace Racelogic.DataSource
{
    public enum MultiplexorType
    {
        /// <summary>A plain signal.</summary>
        None = 1,

        /// <summary>The signal whose value selects which multiplexed signals a frame carries.</summary>
        Multiplexor = 2,

        /// <summary>A signal carried only when the multiplexor has a given value.</summary>
        Multiplexed = 3,

        Normal = None,
        NotMultiplexed = None,
        Extended = Multiplexed,
        NotAMultiplexor = None,
        MultiplexedSignal = Multiplexed,
        SignalValue = Multiplexed,
        Signal = Multiplexed,
    }
}
