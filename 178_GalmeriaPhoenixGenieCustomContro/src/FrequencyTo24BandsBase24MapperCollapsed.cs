/*
 * The table has 16 rows; the factory selects it for the key "Bands24base24.16", a 24-band context
 * shown with sixteen bands, and it is read through FrequencyMapperBase like the other Base24
 * tables.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Converts a frequency to a 24-band index based on the Base24 Common Bands.
    /// </summary>
    public class FrequencyTo24BandsBase24MapperCollapsed : FrequencyMapperBase
    {
        /// <summary>
        /// Differs from FrequencyTo16BandsBase24Mapper in two places: 1641–1952 stays one 1700 row
        /// with no 1850 row, and the top is split into 6000 (5859–6640) and 8000 (6641–9922). So
        /// 7000 falls in the 8000 row here but in 6000 with the other 16-band table; ranges are
        /// still contiguous from 80 to 9922.
        /// </summary>
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 233, BandValue = 125, BandName = "125" },
            new Band { Minimum = 234, Maximum = 390, BandValue = 250, BandName = "250" },
            new Band { Minimum = 391, Maximum = 546, BandValue = 500, BandName = "500" },
            new Band { Minimum = 547, Maximum = 702, BandValue = 625, BandName = "625" },
            new Band { Minimum = 703, Maximum = 858, BandValue = 750, BandName = "750" },
            new Band { Minimum = 859, Maximum = 1171, BandValue = 1000, BandName = "1000" },
            new Band { Minimum = 1172, Maximum = 1327, BandValue = 1250, BandName = "1250" },
            new Band { Minimum = 1328, Maximum = 1483, BandValue = 1400, BandName = "1400" },
            new Band { Minimum = 1484, Maximum = 1640, BandValue = 1500, BandName = "1500" },
            new Band { Minimum = 1641, Maximum = 1952, BandValue = 1700, BandName = "1700" },
            new Band { Minimum = 1953, Maximum = 2733, BandValue = 2000, BandName = "2000" },
            new Band { Minimum = 2734, Maximum = 3671, BandValue = 3000, BandName = "3000" },
            new Band { Minimum = 3672, Maximum = 4608, BandValue = 4000, BandName = "4000" },
            new Band { Minimum = 4609, Maximum = 5858, BandValue = 5000, BandName = "5000" },
            new Band { Minimum = 5859, Maximum = 6640, BandValue = 6000, BandName = "6000" },
            new Band { Minimum = 6641, Maximum = 9922, BandValue = 8000, BandName = "8000" }
        };
    }
}
