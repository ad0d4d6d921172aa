using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    /// <summary>
    /// A class that holds audiogram information.
    /// </summary>
    [Serializable, DataContract]
    public class BusinessLogicDataAudiogram
    {
        /// <summary>
        /// Hearing levels are stored in whole dB within this range; anything outside is clamped on
        /// input.
        /// </summary>
        private const double AudiogramMinValue = -10.0;
        private const double AudiogramMaxValue = 120.0;
        /// <summary>
        /// -128 marks a frequency with no measurement, in both value and tag arrays. It lies
        /// outside the clamped value range so it cannot collide with real data.
        /// </summary>
        private const sbyte NotAvailableValue = -128;

        /// <summary>
        /// The order defines the byte position of each frequency in every stored array and in the
        /// binary block; reordering or inserting breaks previously saved data.
        /// </summary>
        private static readonly List<int> Frequencies = new List<int> { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

        /// <summary>
        /// Data specific per audiogram type.
        /// </summary> 
        [DataMember]
        public sbyte[] AudiogramValues { get; set; }

        /// <summary>
        /// Data specific per audiogram type.
        /// </summary> 
        [DataMember]
        public sbyte[] AudiogramTags { get; set; }

        /// <summary>
        /// Initializes the audiogram from the specific audiogram data object.
        /// </summary>
        public void InitializeFrom(Audiogram audiogram)
        {
            if (audiogram?.Values != null && audiogram.Values.Length > 0)
            {
                if (IsStandardAudiogramSpectrum(audiogram))
                {
                    SetStandardAudiogram(audiogram);
                    return;
                }

                SetNonStandardAudiogram(audiogram);
                return;
            }

            // Absent or empty input still yields full-length arrays, so Write and ToAudiogram can
            // index all positions.
            AudiogramValues = Enumerable.Repeat(NotAvailableValue, Frequencies.Count).ToArray();
            AudiogramTags = Enumerable.Repeat(NotAvailableValue, Frequencies.Count).ToArray();
        }

        /// <summary>
        /// Generates a 'real' audiogram of this instance.
        /// </summary>
        public Audiogram ToAudiogram()
        {
            Audiogram realAudiogram = null;

            // An all-marker array yields null, not an empty audiogram.
            if (AudiogramValues.Any(v => v != NotAvailableValue))
            {
                realAudiogram = new Audiogram();
                var frequencies = new List<double>();
                var values = new List<double>();
                var tags = new List<MeasurementPointTag>();
                for (int i = 0; i < Frequencies.Count; i++)
                {
                    // Only measured points are emitted, so the resulting arrays can be shorter
                    // than 11 and skip frequencies.
                    if (AudiogramValues[i] != NotAvailableValue)
                    {
                        frequencies.Add(Frequencies[i]);
                        values.Add(Convert.ToDouble(AudiogramValues[i]));
                        var tag = new MeasurementPointTag()
                        {
                            MeasurementTag = (AudiogramMeasurementTag)AudiogramTags[i],
                            Frequency = Convert.ToDouble(Frequencies[i])
                        };
                        tags.Add(tag);
                    }
                }

                realAudiogram.Values = values.ToArray();
                realAudiogram.Frequencies = frequencies.ToArray();
                realAudiogram.MeasurementPointTags = tags.ToArray();
            }

            return realAudiogram;
        }

        private static bool IsStandardSpectrum(Spectrum spectrum)
        {
            // Frequencies are truncated to int before the lookup, so 1000.4 counts as 1000 and
            // 999.9 as 999, which is not a standard point.
            return spectrum.Frequencies.All(frequency => Frequencies.Contains((int)frequency));
        }

        private static bool IsStandardAudiogramSpectrum(Audiogram audiogram)
        {
            if (!IsStandardSpectrum(audiogram))
            {
                return false;
            }

            // Tags must pair one-to-one with frequencies; otherwise the curve goes through
            // interpolation instead of direct placement.
            if (audiogram?.MeasurementPointTags != null && audiogram.Frequencies != null && (audiogram.MeasurementPointTags.Length == audiogram.Frequencies.Length))
            {
                for (var i = 0; i < audiogram.Frequencies.Length; i++)
                {
                    // A tag whose frequency differs from its point by more than 0.1 Hz breaks the
                    // pairing, and the curve is treated as non-standard.
                    if (Math.Abs(audiogram.Frequencies[i] - audiogram.MeasurementPointTags[i].Frequency) > 0.1)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        private void SetStandardAudiogram(Audiogram audiogram)
        {
            var allValues = Enumerable.Repeat(NotAvailableValue, Frequencies.Count).ToArray();
            var allTags = Enumerable.Repeat(NotAvailableValue, Frequencies.Count).ToArray();
            var values = audiogram.Values.ToArray();
            var tags = audiogram.MeasurementPointTags;
            for (int i = 0; i < audiogram.Frequencies.Length; i++)
            {
                // Truncated like in IsStandardSpectrum, so a frequency like 999.9 never reaches
                // this method (the check fails first).
                var index = Frequencies.IndexOf((int)audiogram.Frequencies[i]);
                allValues[index] = GetAudiogramValue(values[i]);
                // Without tags, the tag slots stay at the not-available marker even where a value
                // exists.
                if (tags != null && tags.Length > 0)
                {
                    allTags[index] = (sbyte)tags[i].MeasurementTag;
                }
            }

            AudiogramValues = allValues;
            AudiogramTags = allTags;
        }

        private void SetNonStandardAudiogram(Audiogram audiogram)
        {
            var allValues = Enumerable.Repeat(NotAvailableValue, Frequencies.Count).ToArray();
            var allTags = Enumerable.Repeat(NotAvailableValue, Frequencies.Count).ToArray();
            // Values are sampled at all 11 standard frequencies by the spectrum itself, so output
            // position i matches Frequencies[i].
            var values = audiogram.GetValues(Frequencies.Select(i => (double)i).ToArray()).ToArray();

            for (int i = 0; i < values.Length; i++)
            {
                var index = i;
                if (index >= 0)
                {
                    allValues[index] = GetAudiogramValue(values[i]);
                    allTags[index] = 0;
                    if (audiogram.MeasurementPointTags != null && audiogram.MeasurementPointTags.Length > 0)
                    {
                        // Every point gets the first tag of the source; per-point tags cannot be
                        // kept once frequencies are resampled.
                        allTags[index] = (sbyte)audiogram.MeasurementPointTags[0].MeasurementTag;
                    }
                }
            }

            AudiogramValues = allValues;
            AudiogramTags = allTags;
        }

        /// <summary>
        /// Clamps to the audiometric range -10..120 dB before the sbyte conversion, so the
        /// conversion cannot overflow and the -128 marker can never come from a real value.
        /// Convert.ToSByte rounds half to even, e.g. 22.5 becomes 22 and 23.5 becomes 24.
        /// </summary>
        private static sbyte GetAudiogramValue(double audiogramValue)
        {
            sbyte value;
            if (audiogramValue < AudiogramMinValue)
            {
                value = Convert.ToSByte(AudiogramMinValue, CultureInfo.InvariantCulture);
            }
            else if (audiogramValue > AudiogramMaxValue)
            {
                value = Convert.ToSByte(AudiogramMaxValue, CultureInfo.InvariantCulture);
            }
            else
            {
                value = Convert.ToSByte(audiogramValue, CultureInfo.InvariantCulture);
            }

            return value;
        }

        /// <summary>
        /// Converts a spectrum to a sbyte array of the measured points
        /// </summary>
        public static sbyte[] SpectrumToByteArray(Spectrum spectrum)
        {
            var dataToWrite = Enumerable.Repeat(NotAvailableValue, Frequencies.Count).ToArray();
            if (spectrum == null)
            {
                return dataToWrite;
            }

            if (IsStandardSpectrum(spectrum))
            {
                dataToWrite = StandardSpectrumToByteArray(spectrum);
            }
            else
            {
                var spectrumValues = spectrum.GetValues(Frequencies.Select(i => (double)i).ToArray()).ToArray();
                // When the resampled count differs from the 11 standard points, the whole curve is
                // written as not available.
                if (spectrumValues.Count() == Frequencies.Count())
                {
                    for (var i = 0; i < spectrumValues.Count(); i++)
                    {
                        // No clamping here: a resampled value above 127.5 or below -128.5 makes
                        // Convert.ToSByte throw OverflowException, and exactly -128 would read
                        // back as not available.
                        dataToWrite[i] = Convert.ToSByte(spectrumValues[i]);
                    }
                }
            }

            return dataToWrite;
        }

        /// <summary>
        /// Convert a spectrum with standard frequency points (125 .. 8000) to a sbyte array.
        /// For the positions where we do not have a value, the 'not available' value will be inserted.
        /// </summary>
        public static sbyte[] StandardSpectrumToByteArray(Spectrum spectrum)
        {
            var dataToWrite = Enumerable.Repeat(NotAvailableValue, Frequencies.Count).ToArray();
            if (spectrum != null && spectrum.Values != null && spectrum.Values.Length > 0)
            {
                var values = spectrum.Values.ToArray();
                // Values is indexed by frequency position, so Values must be at least as long as
                // Frequencies.
                for (int i = 0; i < spectrum.Frequencies.Length; i++)
                {
                    int index = Frequencies.IndexOf(Convert.ToInt32(spectrum.Frequencies[i]));
                    if (index >= 0)
                    {
                        // Unclamped as well; out-of-range values throw instead of saturating.
                        dataToWrite[index] = Convert.ToSByte(values[i], CultureInfo.InvariantCulture);
                    }
                }
            }

            return dataToWrite;
        }

        /// <summary>
        /// Converts a sbyte array to a spectrum
        /// </summary>
        public static Spectrum ByteArrayToSpectrum(sbyte[] byteSpectrum)
        {
            if (byteSpectrum == null)
            {
                return null;
            }

            Spectrum spectrum = null;

            // An all-marker array maps to null, matching SpectrumToByteArray's output for a null
            // spectrum, so null survives a round trip.
            if (byteSpectrum.Any(v => v != NotAvailableValue))
            {
                spectrum = new Spectrum();
                var frequencies = new List<double>();
                var values = new List<double>();
                // Assumes the array has at least 11 entries; only those positions are read.
                for (int i = 0; i < Frequencies.Count(); i++)
                {
                    if (byteSpectrum[i] != NotAvailableValue)
                    {
                        frequencies.Add(Frequencies[i]);
                        values.Add(Convert.ToDouble(byteSpectrum[i]));
                    }
                }

                spectrum.Values = values.ToArray();
                spectrum.Frequencies = frequencies.ToArray();
            }

            return spectrum;
        }
    }

    /// <summary>
    /// Trigger audiogram transmitted to and from the data object
    /// </summary>
    [Serializable]
    [DataContract]
    public class BusinessLogicDataAudiograms
    {
        /// <summary>
        /// Holds the air conduction audiogram of the patient
        /// </summary>
        [DataMember]
        public BusinessLogicDataAudiogram AudiogramAC { get; set; }

        /// <summary>
        /// Holds the bone conduction audiogram of the patient
        /// </summary>
        [DataMember]
        public BusinessLogicDataAudiogram AudiogramBC { get; set; }

        /// <summary>
        /// Holds the uncomfortable loudness audiogram of the patient
        /// </summary>
        [DataMember]
        public BusinessLogicDataAudiogram AudiogramUCL { get; set; }

        /// <summary>
        /// Writes audiogram specific fitting data.
        /// </summary>
        /// <param name="writer">Writer stream</param>
        /// <param name="blockIndex">Index of current block</param>
        /// <param name="blockVersion">Version of the data format</param>
        public void Write(BinaryWriter writer, int blockIndex, byte blockVersion)
        {
            // The measurement session data has fixed data positions and is the first part of the file
            if (blockIndex == 0)
            {
                // Fixed order AC values, AC tags, BC values, BC tags, UCL values, UCL tags; Read
                // consumes the same six arrays in this order, so both must change together. Each
                // array holds one entry per standard frequency (11 bytes), so 66 bytes in all.
                AudiogramAC.AudiogramValues.ForEach(b => writer.Write(b));
                AudiogramAC.AudiogramTags.ForEach(b => writer.Write(b));
                AudiogramBC.AudiogramValues.ForEach(b => writer.Write(b));
                AudiogramBC.AudiogramTags.ForEach(b => writer.Write(b));
                AudiogramUCL.AudiogramValues.ForEach(b => writer.Write(b));
                AudiogramUCL.AudiogramTags.ForEach(b => writer.Write(b));
            }
        }

        /// <summary>
        /// Reads audiogram specific fitting data.
        /// </summary>
        /// <param name="reader">Reader stream</param>
        /// <param name="blockIndex">Index of current block</param>
        /// <param name="blockVersion">Version of the data format</param>
        /// <param name="data">Return value - class where all read data is stored</param>
        public static void Read(BinaryReader reader, int blockIndex, byte blockVersion, BusinessLogicData data)
        {
            // The measurement session data has fixed data positions and is the first part of the file
            if (blockIndex == 0)
            {
                // Initializing from null fills all six arrays with the not-available marker at
                // standard length, giving ReadCurveValues buffers of the expected size to fill.
                data.Audiogram = new BusinessLogicDataAudiograms();
                data.Audiogram.InitializeFrom(null);
                BusinessLogicDataConverter.ReadCurveValues(data.Audiogram.AudiogramAC.AudiogramValues, reader);
                BusinessLogicDataConverter.ReadCurveValues(data.Audiogram.AudiogramAC.AudiogramTags, reader);
                BusinessLogicDataConverter.ReadCurveValues(data.Audiogram.AudiogramBC.AudiogramValues, reader);
                BusinessLogicDataConverter.ReadCurveValues(data.Audiogram.AudiogramBC.AudiogramTags, reader);
                BusinessLogicDataConverter.ReadCurveValues(data.Audiogram.AudiogramUCL.AudiogramValues, reader);
                BusinessLogicDataConverter.ReadCurveValues(data.Audiogram.AudiogramUCL.AudiogramTags, reader);
            }
        }

        /// <summary>
        /// Gets the number of the highest block that is associated with the current data
        /// </summary>
        public int HighestBlockNumber
        {
            // Audiogram data lives only in block 0, which Write and Read both check.
            get { return 1; }
        }

        /// <summary>
        /// Initializes the audiograms from the specific audiogram data object.
        /// </summary>
        public void InitializeFrom(AudiogramSet audiogram)
        {
            AudiogramAC = new BusinessLogicDataAudiogram();
            AudiogramAC.InitializeFrom(audiogram?.ACAudiogram);
            AudiogramBC = new BusinessLogicDataAudiogram();
            AudiogramBC.InitializeFrom(audiogram?.BCAudiogram);
            AudiogramUCL = new BusinessLogicDataAudiogram();
            AudiogramUCL.InitializeFrom(audiogram?.UCLAudiogram);
        }

        /// <summary>
        /// Generates 'real' audiograms set of this instance.
        /// </summary>
        public AudiogramSet ToAudiogramSet(AudiogramSet audiogram)
        {
            // A set that already holds any frequencies makes this return null instead of building
            // one from the stored bytes.
            if (audiogram != null && ((audiogram.ACAudiogram?.Frequencies?.Length > 0) || (audiogram.BCAudiogram?.Frequencies?.Length > 0) || (audiogram.UCLAudiogram?.Frequencies?.Length > 0)))
            {
                return null;
            }

            var result = new AudiogramSet
            {
                ACAudiogram = AudiogramAC?.ToAudiogram(),
                BCAudiogram = AudiogramBC?.ToAudiogram(),
                UCLAudiogram = AudiogramUCL?.ToAudiogram()
            };

            // When all three curves are empty, null is returned instead of an empty set.
            if (result.ACAudiogram == null && result.BCAudiogram == null && result.UCLAudiogram == null)
            {
                result = null;
            }

            return result;
        }
    }
}
