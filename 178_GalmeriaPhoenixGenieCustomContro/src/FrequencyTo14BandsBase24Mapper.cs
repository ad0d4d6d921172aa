/*
 * Holds the 14-row Base24 band table read by FrequencyMapperBase; CreateMapper builds it only for
 * fourteen bands in the context "Bands14base24".
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Converts a frequency to a 14-band index based on the Base24 Common Bands.
    /// </summary>
    public class FrequencyTo14BandsBase24Mapper : FrequencyMapperBase
    {
        /// <summary>
        /// Extends the 12-band table by cutting its 391–702 row into 500 (391–546) and 625
        /// (547–702) and by splitting 3672–5858 back into 4000 and 5000 rows. Every Minimum is the
        /// previous Maximum plus one, so 80 to 9922 is covered without gaps; for example 600 falls
        /// in the 625 row, while the 12-band table puts it in 500.
        /// </summary>
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 233, BandValue = 125, BandName = "125"},
            new Band { Minimum = 234, Maximum = 390, BandValue = 250, BandName = "250"},
            new Band { Minimum = 391, Maximum = 546, BandValue = 500, BandName = "500"},
            new Band { Minimum = 547, Maximum = 702, BandValue = 625, BandName = "625"},
            new Band { Minimum = 703, Maximum = 858, BandValue = 750, BandName = "750"},
            new Band { Minimum = 859, Maximum = 1171, BandValue = 1000, BandName = "1000"},
            new Band { Minimum = 1172, Maximum = 1483, BandValue = 1250, BandName = "1250"},
            new Band { Minimum = 1484, Maximum = 1640, BandValue = 1500, BandName = "1500"},
            new Band { Minimum = 1641, Maximum = 1952, BandValue = 1700, BandName = "1700"},
            new Band { Minimum = 1953, Maximum = 2733, BandValue = 2000, BandName = "2000"},
            new Band { Minimum = 2734, Maximum = 3671, BandValue = 3000, BandName = "3000"},
            new Band { Minimum = 3672, Maximum = 4608, BandValue = 4000, BandName = "4000"},
            new Band { Minimum = 4609, Maximum = 5858, BandValue = 5000, BandName = "5000"},
            new Band { Minimum = 5859, Maximum = 9922, BandValue = 6000, BandName = "6000"}
        };
    }
}
