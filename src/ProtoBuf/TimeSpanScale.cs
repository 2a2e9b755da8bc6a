using ProtoBuf.Serializers;

namespace ProtoBuf
{
    enum TimeSpanScale
    {
        Days = 0,
        Hours = 1,
        Minutes = 2,
        Seconds = 3,
        Milliseconds = 4,
        Ticks = 5,
        /// <summary>
        /// MinMax marks the TimeSpan.MinValue and MaxValue sentinels rather than a unit.
        /// </summary>
        MinMax = 15,
    }       
}
