/*
 * Maps a frequency to one band of a fixed equalizer table and returns that band's representative
 * value or display name. Each table class supplies an ordered list of Band ranges, and the shared
 * base class walks that list for every lookup. A frequency inside a range gets that band. A
 * frequency below the first band or above the last band is clamped to that end band. Anything
 * else, such as a value between two integer bounds or NaN, comes back unchanged with a warning.
 * DefaultMapper passes every frequency through as its own band.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieCustomControls
{    
    /// <summary>
    /// One row of a mapper table. Minimum and Maximum are inclusive bounds, and BandValue is the
    /// frequency reported for any input in that range, so 80..233 reports 125 rather than the
    /// midpoint. BandName is the label shown for it.
    /// </summary>
    public class Band
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }   
        public double BandValue { get; set; }
        public string BandName { get; set; }

        /// <summary>
        /// Uses the invariant culture so the text reads "[80 - 233]" whatever the UI culture is.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[{0} - {1}]", Minimum, Maximum);
        }

        /// <summary>
        /// Both ends are inclusive, so with adjacent rows 80..233 and 234..390 the integers 233 and
        /// 234 each match exactly one row. A NaN input fails both comparisons and matches no row.
        /// </summary>
        public bool IsInsideRange(double value)
        {
            return value >= Minimum && value <= Maximum;
        }
    }

    /// <summary>
    /// Identity mapping with no table: 440.5 maps to the value 440.5 and the name "440.5".
    /// </summary>
    public class DefaultMapper : IFrequencyToBandMapper
    {
        public double GetBandFrequency(double frequency)
        {
            return frequency;
        }
        public string GetBandName(double frequency)
        {
            // The invariant culture keeps the name as "440.5" rather than a culture-specific form
            // such as "440,5".
            return frequency.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reports zero because this mapper has no band table, even though it accepts any
        /// frequency.
        /// </summary>
        public int GetNrOfBands()
        {
            return 0;
        }
    }

    /// <summary>
    /// Subclasses only provide Bands. All three interface methods go through GetBandFrequencyPair,
    /// so a band's name and value always come from the same row.
    /// </summary>
    public abstract class FrequencyMapperBase : IFrequencyToBandMapper
    {
        /// <summary>
        /// Must be non-empty, because First() and Last() throw on an empty sequence. It must also
        /// be in ascending order, because the clamping below treats the first row as the lowest and
        /// the last row as the highest.
        /// </summary>
        protected abstract IReadOnlyCollection<Band> Bands { get; }
        private (string bandName, double bandValue) GetBandFrequencyPair(double frequency)
        {            
            // Linear scan that returns the first row containing the frequency. For example, 1000
            // in the 16-band table falls in 859..1015 and yields ("1000", 1000).
            foreach (var band in Bands)
            {
                if (band.IsInsideRange(frequency))
                {
                    return (band.BandName, band.BandValue);
                }
            }

            // Clamps low input to the first row. For example, 50 in the 16-band table yields
            // ("125", 125).
            if (frequency < Bands.First().Minimum)
            {
                this.Logger().Info("Requested frequency is below minimum of the first band: freq={0}", frequency);
                return (Bands.First().BandName, Bands.First().BandValue);
            }

            // Clamps high input to the last row. For example, 12000 yields ("8000", 8000) in the
            // 16-band table and ("6000", 6000) in the 14-band table.
            if (frequency > Bands.Last().Maximum)
            {
                this.Logger().Info("Requested frequency is out larger than Maximum of the last band: freq={0}", frequency);
                return (Bands.Last().BandName, Bands.Last().BandValue);
            }

            // Reached only by values between two adjacent integer bounds, such as 233.5, or by
            // NaN. The frequency is returned unmapped, so 233.5 yields ("233.5", 233.5).
            this.Logger().Warn("Frequency is not found in the bands. Frequency = {0}", frequency);
            return (frequency.ToString(CultureInfo.InvariantCulture), frequency);
        }
        /// <summary>
        /// Each call rescans the table, so calling both this method and GetBandName does two
        /// lookups. Both still land on the same row because the tables are never changed.
        /// </summary>
        public double GetBandFrequency(double frequency)
        {
            return GetBandFrequencyPair(frequency).bandValue;
        }

        public string GetBandName(double frequency)
        {
            return GetBandFrequencyPair(frequency).bandName;
        }

        /// <summary>
        /// Returns the length of the table, for example 16 for FrequencyTo16BandsMapper and 3 for
        /// FrequencyTo3BandsMapper.
        /// </summary>
        public int GetNrOfBands()
        {
            return Bands.Count();
        }
    }

    /// <summary>
    /// Sixteen rows from 80 to 9922, with each Minimum one above the previous Maximum, so any
    /// integer in that span hits a row.
    /// </summary>
    public class FrequencyTo16BandsMapper : FrequencyMapperBase
    {
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 233, BandValue = 125, BandName="125" },
            new Band { Minimum = 234, Maximum = 390, BandValue = 250, BandName="250" },
            new Band { Minimum = 391, Maximum = 546, BandValue = 500, BandName="500" },
            new Band { Minimum = 547, Maximum = 702, BandValue = 625, BandName="625" },
            new Band { Minimum = 703, Maximum = 858, BandValue = 750, BandName="750" },
            new Band { Minimum = 859, Maximum = 1015, BandValue = 1000, BandName="1000" },
            new Band { Minimum = 1016, Maximum = 1171, BandValue = 1100, BandName="1100" },
            new Band { Minimum = 1172, Maximum = 1327, BandValue = 1250, BandName="1250" },
            new Band { Minimum = 1328, Maximum = 1640, BandValue = 1500, BandName="1500" },
            new Band { Minimum = 1641, Maximum = 1952, BandValue = 1750, BandName="1750" },
            new Band { Minimum = 1953, Maximum = 2421, BandValue = 2000, BandName="2000" },
            new Band { Minimum = 2422, Maximum = 3202, BandValue = 3000, BandName="3000" },
            new Band { Minimum = 3203, Maximum = 4140, BandValue = 4000, BandName="4000" },
            new Band { Minimum = 4141, Maximum = 5233, BandValue = 5000, BandName="5000" },
            new Band { Minimum = 5234, Maximum = 6640, BandValue = 6000, BandName="6000" },
            new Band { Minimum = 6641, Maximum = 9922, BandValue = 8000, BandName="8000" },
        };
    }

    /// <summary>
    /// Same rows as the 16-band table except two merges: 859..1171 reports 1000 (absorbing the 1100
    /// row), and 5234..9922 reports 6000 (absorbing the 8000 row).
    /// </summary>
    public class FrequencyTo14BandsMapper : FrequencyMapperBase
    {
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 233, BandValue = 125, BandName="125" },
            new Band { Minimum = 234, Maximum = 390, BandValue = 250, BandName="250" },
            new Band { Minimum = 391, Maximum = 546, BandValue = 500, BandName="500" },
            new Band { Minimum = 547, Maximum = 702, BandValue = 625, BandName="625" },
            new Band { Minimum = 703, Maximum = 858, BandValue = 750, BandName="750" },
            new Band { Minimum = 859, Maximum = 1171, BandValue = 1000, BandName="1000" },
            new Band { Minimum = 1172, Maximum = 1327, BandValue = 1250, BandName="1250" },
            new Band { Minimum = 1328, Maximum = 1640, BandValue = 1500, BandName="1500" },
            new Band { Minimum = 1641, Maximum = 1952, BandValue = 1750, BandName="1750" },
            new Band { Minimum = 1953, Maximum = 2421, BandValue = 2000, BandName="2000" },
            new Band { Minimum = 2422, Maximum = 3202, BandValue = 3000, BandName="3000" },
            new Band { Minimum = 3203, Maximum = 4140, BandValue = 4000, BandName="4000" },
            new Band { Minimum = 4141, Maximum = 5233, BandValue = 5000, BandName="5000" },
            new Band { Minimum = 5234, Maximum = 9922, BandValue = 6000, BandName="6000" },
        };
    }
    /// <summary>
    /// Builds on the 14-band table with two further merges: 391..702 reports 500 and 3203..5233
    /// reports 4000, so 625 and 5000 are no longer reported.
    /// </summary>
    public class FrequencyTo12BandsMapper : FrequencyMapperBase
    {
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 233, BandValue = 125, BandName="125" },
            new Band { Minimum = 234, Maximum = 390, BandValue = 250, BandName="250" },
            new Band { Minimum = 391, Maximum = 702, BandValue = 500, BandName="500" },
            new Band { Minimum = 703, Maximum = 858, BandValue = 750, BandName="750" },
            new Band { Minimum = 859, Maximum = 1171, BandValue = 1000, BandName="1000" },
            new Band { Minimum = 1172, Maximum = 1327, BandValue = 1250, BandName="1250" },
            new Band { Minimum = 1328, Maximum = 1640, BandValue = 1500, BandName="1500" },
            new Band { Minimum = 1641, Maximum = 1952, BandValue = 1750, BandName="1750" },
            new Band { Minimum = 1953, Maximum = 2421, BandValue = 2000, BandName="2000" },
            new Band { Minimum = 2422, Maximum = 3202, BandValue = 3000, BandName="3000" },
            new Band { Minimum = 3203, Maximum = 5233, BandValue = 4000, BandName="4000" },
            new Band { Minimum = 5234, Maximum = 9922, BandValue = 6000, BandName="6000" },
        };
    }
    
    /// <summary>
    /// Builds on the 12-band table with two further merges: 859..1327 reports 1000 and 1328..1952
    /// reports 1500, so 1250 and 1750 disappear.
    /// </summary>
    public class FrequencyTo10BandsMapper : FrequencyMapperBase
    {
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 233, BandValue = 125, BandName="125" },
            new Band { Minimum = 234, Maximum = 390, BandValue = 250, BandName="250" },
            new Band { Minimum = 391, Maximum = 702, BandValue = 500, BandName="500" },
            new Band { Minimum = 703, Maximum = 858, BandValue = 750, BandName="750" },
            new Band { Minimum = 859, Maximum = 1327, BandValue = 1000, BandName="1000" },
            new Band { Minimum = 1328, Maximum = 1952, BandValue = 1500, BandName="1500" },
            new Band { Minimum = 1953, Maximum = 2421, BandValue = 2000, BandName="2000" },
            new Band { Minimum = 2422, Maximum = 3202, BandValue = 3000, BandName="3000" },
            new Band { Minimum = 3203, Maximum = 5233, BandValue = 4000, BandName="4000" },
            new Band { Minimum = 5234, Maximum = 9922, BandValue = 6000, BandName="6000" },
        };
    }
    /// <summary>
    /// The 10-band table with 80..390 collapsed to 250 and 703..1327 collapsed to 1000, so 125 and
    /// 750 are no longer reported.
    /// </summary>
    public class FrequencyTo8BandsMapper : FrequencyMapperBase
    {
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 390, BandValue = 250, BandName="250" },
            new Band { Minimum = 391, Maximum = 702, BandValue = 500, BandName="500" },
            new Band { Minimum = 703, Maximum = 1327, BandValue = 1000, BandName="1000" },
            new Band { Minimum = 1328, Maximum = 1952, BandValue = 1500, BandName="1500" },
            new Band { Minimum = 1953, Maximum = 2421, BandValue = 2000, BandName="2000" },
            new Band { Minimum = 2422, Maximum = 3202, BandValue = 3000, BandName="3000" },
            new Band { Minimum = 3203, Maximum = 5233, BandValue = 4000, BandName="4000" },
            new Band { Minimum = 5234, Maximum = 9922, BandValue = 6000, BandName="6000" },
        };
    }
    /// <summary>
    /// Three rows whose names are letters rather than numbers. For example, 1200 falls in 901..2500
    /// and yields ("MF", 1500).
    /// </summary>
    public class FrequencyTo3BandsMapper : FrequencyMapperBase
    {
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 900, BandValue = 500, BandName="LF" },
            new Band { Minimum = 901, Maximum = 2500, BandValue = 1500, BandName="MF" },
            new Band { Minimum = 2501, Maximum = 9922, BandValue = 4000, BandName="HF" },
        };
    }

    /// <summary>
    /// The finest table, with 24 rows covering the same 80..9922 span. It adds rows such as
    /// 1328..1483 → 1400 and 2109..2421 → 2300 that the 16-band table does not have.
    /// </summary>
    public class FrequencyTo24BandsBase24Mapper : FrequencyMapperBase
    {
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 233, BandValue = 125, BandName="125" },
            new Band { Minimum = 234, Maximum = 390, BandValue = 250, BandName="250" },
            new Band { Minimum = 391, Maximum = 546, BandValue = 500, BandName="500" },
            new Band { Minimum = 547, Maximum = 702, BandValue = 625, BandName="625" },
            new Band { Minimum = 703, Maximum = 858, BandValue = 750, BandName="750" },
            new Band { Minimum = 859, Maximum = 1015, BandValue = 1000, BandName="1000" },
            new Band { Minimum = 1016, Maximum = 1171, BandValue = 1100, BandName="1100" },
            new Band { Minimum = 1172, Maximum = 1327, BandValue = 1250, BandName="1250" },
            new Band { Minimum = 1328, Maximum = 1483, BandValue = 1400, BandName="1400" },
            new Band { Minimum = 1484, Maximum = 1640, BandValue = 1500, BandName="1500" },
            new Band { Minimum = 1641, Maximum = 1796, BandValue = 1700, BandName="1700" },
            new Band { Minimum = 1797, Maximum = 1952, BandValue = 1850, BandName="1850" },
            new Band { Minimum = 1953, Maximum = 2108, BandValue = 2000, BandName="2000" },
            new Band { Minimum = 2109, Maximum = 2421, BandValue = 2300, BandName="2300" },
            new Band { Minimum = 2422, Maximum = 2733, BandValue = 2600, BandName="2600" },
            new Band { Minimum = 2734, Maximum = 3202, BandValue = 3000, BandName="3000" },
            new Band { Minimum = 3203, Maximum = 3671, BandValue = 3500, BandName="3500" },
            new Band { Minimum = 3672, Maximum = 4140, BandValue = 4000, BandName="4000" },
            new Band { Minimum = 4141, Maximum = 4608, BandValue = 4500, BandName="4500" },
            new Band { Minimum = 4609, Maximum = 5233, BandValue = 5000, BandName="5000" },
            new Band { Minimum = 5234, Maximum = 5858, BandValue = 5500, BandName="5500" },
            new Band { Minimum = 5859, Maximum = 6640, BandValue = 6000, BandName="6000" },
            new Band { Minimum = 6641, Maximum = 7577, BandValue = 7000, BandName="7000" },
            new Band { Minimum = 7578, Maximum = 9922, BandValue = 8000, BandName="8000" },
        };
    }
    
    /// <summary>
    /// The 24-band table with three merges: 859..1171 reports 1000, 4609..5858 reports 5000 and
    /// 5859..9922 reports 6000.
    /// </summary>
    public class FrequencyTo20BandsBase24Mapper : FrequencyMapperBase
    {
        protected override IReadOnlyCollection<Band> Bands { get; } = new List<Band>
        {
            new Band { Minimum = 80, Maximum = 233, BandValue = 125, BandName="125" },
            new Band { Minimum = 234, Maximum = 390, BandValue = 250, BandName="250" },
            new Band { Minimum = 391, Maximum = 546, BandValue = 500, BandName="500" },
            new Band { Minimum = 547, Maximum = 702, BandValue = 625, BandName="625" },
            new Band { Minimum = 703, Maximum = 858, BandValue = 750, BandName="750" },
            new Band { Minimum = 859, Maximum = 1171, BandValue = 1000, BandName="1000" },
            new Band { Minimum = 1172, Maximum = 1327, BandValue = 1250, BandName="1250" },
            new Band { Minimum = 1328, Maximum = 1483, BandValue = 1400, BandName="1400" },
            new Band { Minimum = 1484, Maximum = 1640, BandValue = 1500, BandName="1500" },
            new Band { Minimum = 1641, Maximum = 1796, BandValue = 1700, BandName="1700" },
            new Band { Minimum = 1797, Maximum = 1952, BandValue = 1850, BandName="1850" },
            new Band { Minimum = 1953, Maximum = 2108, BandValue = 2000, BandName="2000" },
            new Band { Minimum = 2109, Maximum = 2421, BandValue = 2300, BandName="2300" },
            new Band { Minimum = 2422, Maximum = 2733, BandValue = 2600, BandName="2600" },
            new Band { Minimum = 2734, Maximum = 3202, BandValue = 3000, BandName="3000" },
            new Band { Minimum = 3203, Maximum = 3671, BandValue = 3500, BandName="3500" },
            new Band { Minimum = 3672, Maximum = 4140, BandValue = 4000, BandName="4000" },
            new Band { Minimum = 4141, Maximum = 4608, BandValue = 4500, BandName="4500" },
            new Band { Minimum = 4609, Maximum = 5858, BandValue = 5000, BandName="5000" },
            new Band { Minimum = 5859, Maximum = 9922, BandValue = 6000, BandName="6000" },
        };
    }
}
