/*
 * Supplies the 10-row table of the Base24 family that FrequencyMapperBase reads; CreateMapper
 * picks it only for the key "Bands10base24.10", that is ten bands in a base24 context.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Converts a frequency to a 10-band index based on the Base24 Common Bands.
    /// </summary>
    public class FrequencyTo10BandsBase24Mapper : FrequencyMapperBase
    {
        /// <summary>
        /// Rows run upward from 80 to 9922 with no gaps, each Minimum one above the previous
        /// Maximum; the broad 703–1483 row is the one the 12-band table splits, and 4700 lands in
        /// the 5000 row.
        /// </summary>
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
             new Band { Minimum = 80, Maximum = 233, BandValue=125, BandName="125"},
             new Band { Minimum = 234, Maximum = 390, BandValue=250, BandName="250"},
             new Band { Minimum = 391, Maximum = 702, BandValue=500, BandName="500"},
             new Band { Minimum = 703, Maximum = 1483, BandValue=1000, BandName="1000"},
             new Band { Minimum = 1484, Maximum = 1952, BandValue=1500, BandName="1500"},
             new Band { Minimum = 1953, Maximum = 2733, BandValue=2000, BandName="2000"},
             new Band { Minimum = 2734, Maximum = 3671, BandValue=3000, BandName="3000"},
             new Band { Minimum = 3672, Maximum = 4608, BandValue=4000, BandName="4000"},
             new Band { Minimum = 4609, Maximum = 5858, BandValue=5000, BandName="5000"},
             new Band { Minimum = 5859, Maximum = 9922, BandValue=6000, BandName="6000"}
        };
    }
}
