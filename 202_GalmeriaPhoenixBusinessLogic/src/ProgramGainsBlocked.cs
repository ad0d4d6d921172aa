/*
 * Keeps, per program, a band-by-frequency table of blocked gains together with the frequency axis
 * that indexes its columns. Reset takes a delta table laid out on a caller-given frequency list.
 * GetIndexes and GetRanges find, in each band, the runs of consecutive non-zero delta entries.
 * Reset maps each run's first and last frequency onto Frequencies by value and zeroes GainsBlocked
 * across that span. Copy produces a new instance with copied arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Low, Service = "Godzilla")]
    [DataContract]
    [SessionDataContract]
    public class ProgramGainsBlocked
    {
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public ProgramSlot Program { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public double[][] GainsBlocked { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public double[] Frequencies { get; set; }

        public ProgramGainsBlocked Initialize(ProgramSlot program)
        {
            Program = program;

            return this;
        }

        /// <summary>
        /// Decides what counts as zero in GetIndexes; a new instance gets its own comparer through
        /// this initializer, so Copy does not need to carry it over.
        /// </summary>
        private readonly DoubleComparer comparer = new DoubleComparer(3);

        public void Reset(double[][] delta, double[] frequencies)
        {
            var gainsBlocked = GainsBlocked;

            // When no blocked gains are stored, there is nothing to clear and Reset does nothing.
            if (gainsBlocked == null)
            {
                return;
            }

            var deltaLength = delta.Length;
            var deltaInnerLength = delta[0].Length;
            var gainsBlockedLength = gainsBlocked.Length;
            var gainsBlockedInnerLength = gainsBlocked[0].Length;

            // Sizes are compared using the first rows only, so delta may be smaller than
            // GainsBlocked but not wider or taller.
            if (deltaLength > gainsBlockedLength || deltaInnerLength > gainsBlockedInnerLength)
            {
                throw new ArgumentException("Cannot reset gains blocked if the given delta array has incorrect length.");
            }

            delta.ForEach((band, frequencyIndex) =>
            {
                foreach (var item in this.GetRanges(delta[band]))
                {
                    // Frequencies are matched by exact double equality, so the caller's frequency
                    // list must hold the very values found in Frequencies. A start value that is
                    // not found gives -1, which the loop below reports as an error before anything
                    // is written.
                    var index1 = Array.IndexOf(Frequencies, frequencies[item.InitialFrequencyIndex]);
                    var index2 = Array.IndexOf(Frequencies, frequencies[item.FinalFrequencyIndex]);

                    for (var index = index1; index <= index2; index++)
                    {
                        if (index == -1)
                        {
                            throw new ArgumentException(
                                $"Index: {index} is not found on the ProgramGainsBlocked Frequencies: {string.Join(";", Frequencies)}", nameof(frequencies));
                        }

                        this.GainsBlocked[band][index] = 0;
                    }
                }
            });
        }

        private sealed class Range
        {
            [IgnoreDataMember]
            public int InitialFrequencyIndex;

            [IgnoreDataMember]
            public int FinalFrequencyIndex;
        }

        private IEnumerable<Range> GetRanges(double[] values)
        {
            var indexes = GetIndexes(values);

            var ranges = new List<Range>();

            Range lastRange = null;

            foreach (var index in indexes)
            {
                // Extends the open run when this index directly follows its end. For example,
                // non-zero indexes 1, 2 and 4 yield the runs 1–2 and 4–4.
                if (lastRange != null && lastRange.FinalFrequencyIndex + 1 == index)
                {
                    lastRange.FinalFrequencyIndex = index;
                }
                else
                {
                    ranges.Add(lastRange = new Range
                    {
                        InitialFrequencyIndex = index,
                        FinalFrequencyIndex = index
                    });
                }
            }

            return ranges;
        }

        private IEnumerable<int> GetIndexes(double[] values)
        {
            var index = 0;
            while (index < values.Length)
            {
                if (comparer.Compare(values[index], 0) != 0)
                {
                    yield return index;
                }

                index++;
            }
        }

        public ProgramGainsBlocked Copy()
        {
            return new ProgramGainsBlocked
            {
                Program = Program,
                GainsBlocked = GainsBlocked?.Copy(),
                Frequencies = Frequencies?.Copy()
            };
        }
    }
}
