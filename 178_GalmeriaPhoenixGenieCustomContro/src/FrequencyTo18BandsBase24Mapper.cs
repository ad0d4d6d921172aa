/*
 * Defines the 18-row Base24 band table for FrequencyMapperBase; CreateMapper returns it only for
 * eighteen bands in the context "Bands18base24", while that context with sixteen bands gets the
 * 16-band table instead.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Converts a frequency to an 18-band index based on the Base24 Common Bands.
    /// </summary>
    public class FrequencyTo18BandsBase24Mapper : FrequencyMapperBase
    {
        /// <summary>
        /// Identical to the 16-band table except that its 1953–2733 row is divided into three: 2000
        /// (1953–2108), 2300 (2109–2421) and 2600 (2422–2733). As elsewhere, each Minimum is one
        /// above the previous Maximum, so the rows cover 80 to 9922 without gaps or overlaps; a
        /// frequency of 2400 maps to the 2300 row here but to 2000 in the 10- to 16-band tables.
        /// </summary>
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 233, BandValue = 125, BandName = "125"},
            new Band { Minimum = 234, Maximum = 390, BandValue = 250, BandName = "250"},
            new Band { Minimum = 391, Maximum = 546, BandValue = 500, BandName = "500"},
            new Band { Minimum = 547, Maximum = 702, BandValue = 625, BandName = "625"},
            new Band { Minimum = 703, Maximum = 858, BandValue = 750, BandName = "750"},
            new Band { Minimum = 859, Maximum = 1171, BandValue = 1000, BandName = "1000"},
            new Band { Minimum = 1172, Maximum = 1327, BandValue = 1250, BandName = "1250"},
            new Band { Minimum = 1328, Maximum = 1483, BandValue = 1400, BandName = "1400"},
            new Band { Minimum = 1484, Maximum = 1640, BandValue = 1500, BandName = "1500"},
            new Band { Minimum = 1641, Maximum = 1796, BandValue = 1700, BandName = "1700"},
            new Band { Minimum = 1797, Maximum = 1952, BandValue = 1850, BandName = "1850"},
            new Band { Minimum = 1953, Maximum = 2108, BandValue = 2000, BandName = "2000"},
            new Band { Minimum = 2109, Maximum = 2421, BandValue = 2300, BandName = "2300"},
            new Band { Minimum = 2422, Maximum = 2733, BandValue = 2600, BandName = "2600"},
            new Band { Minimum = 2734, Maximum = 3671, BandValue = 3000, BandName = "3000"},
            new Band { Minimum = 3672, Maximum = 4608, BandValue = 4000, BandName = "4000"},
            new Band { Minimum = 4609, Maximum = 5858, BandValue = 5000, BandName = "5000"},
            new Band { Minimum = 5859, Maximum = 9922, BandValue = 6000, BandName = "6000"}
        };
    }
}
