using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Converts a frequency to a 3-band index based on the Base24 Common Bands.
    /// </summary>
    public class FrequencyTo3BandsBase24Mapper : FrequencyMapperBase
    {
        /// <summary>
        /// Coarse low, mid and high split with wide ranges. The factory reaches this table through
        /// the plain key "3" for any context containing "base24", whatever the full context string
        /// is.
        /// </summary>
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 900, BandName = "LF", BandValue = 500},
            new Band { Minimum = 901, Maximum = 2500, BandName = "MF", BandValue = 1500},
            new Band { Minimum = 2501, Maximum = 9922, BandName = "HF", BandValue = 4000},
        };
    }
}
