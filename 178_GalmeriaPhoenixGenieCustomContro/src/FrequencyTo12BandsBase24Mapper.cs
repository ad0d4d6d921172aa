/*
 * Gives the 12-row Base24 band table that FrequencyMapperBase works from; the factory returns it
 * only for twelve bands in the context "Bands12base24".
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Converts a frequency to a 12-band index based on the Base24 Common Bands.
    /// </summary>
    public class FrequencyTo12BandsBase24Mapper : FrequencyMapperBase
    {
        /// <summary>
        /// Compared with the 10-band table, 703–1483 is split into 750, 1000 and 1250 rows and
        /// 1484–1952 into 1500 and 1700, while 3672–5858 becomes one 4000 row, so 4700 maps to 4000
        /// here but to 5000 with ten bands; ranges stay contiguous from 80 to 9922.
        /// </summary>
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
             new Band { Minimum = 80, Maximum = 233, BandValue = 125, BandName = "125"},
             new Band { Minimum = 234, Maximum = 390, BandValue = 250, BandName = "250"},
             new Band { Minimum = 391, Maximum = 702, BandValue = 500, BandName = "500"},
             new Band { Minimum = 703, Maximum = 858, BandValue = 750, BandName = "750"},
             new Band { Minimum = 859, Maximum = 1171, BandValue = 1000, BandName = "1000"},
             new Band { Minimum = 1172, Maximum = 1483, BandValue = 1250, BandName = "1250"},
             new Band { Minimum = 1484, Maximum = 1640, BandValue = 1500, BandName = "1500"},
             new Band { Minimum = 1641, Maximum = 1952, BandValue = 1700, BandName = "1700"},
             new Band { Minimum = 1953, Maximum = 2733, BandValue = 2000, BandName = "2000"},
             new Band { Minimum = 2734, Maximum = 3671, BandValue = 3000, BandName = "3000"},
             new Band { Minimum = 3672, Maximum = 5858, BandValue = 4000, BandName = "4000"},
             new Band { Minimum = 5859, Maximum = 9922, BandValue = 6000, BandName = "6000"}
        };
    }
}
