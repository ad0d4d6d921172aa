namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Audiogram operations of the audiogram processing: measurement-tag validation, frequency
    /// selection and completion onto a frequency grid.
    /// </summary>
    public static class AudiogramExtensions
    {
        public static bool IsNullOrEmpty(this Audiogram audiogram)
        {
            return audiogram == null || audiogram.IsEmpty();
        }

        /// <summary>
        /// Drops the points whose measurement tag is not one of the configuration's valid tags.
        /// Points without a tag stay.
        /// </summary>
        public static void RemoveInvalidEntries(this Audiogram audiogram, AudiogramProcessingConfiguration config)
        {
            if (audiogram?.Frequencies == null)
            {
                return;
            }

            var keep = audiogram.Frequencies.Select(frequency => IsValidFrequency(audiogram, frequency, config)).ToArray();
            KeepWhere(audiogram, keep);
        }

        /// <summary>
        /// True when at least one point has a valid (or no) measurement tag.
        /// </summary>
        public static bool HasAnyValidFreqs(this Audiogram audiogram, AudiogramProcessingConfiguration config)
        {
            return audiogram?.Frequencies != null && audiogram.Frequencies.Any(frequency => IsValidFrequency(audiogram, frequency, config));
        }

        /// <summary>
        /// Keeps only the points at the given frequencies.
        /// </summary>
        public static void RemoveAllBut(this Audiogram audiogram, double[] frequencies)
        {
            var comparer = new DoubleComparer(3);
            var keep = audiogram.Frequencies.Select(frequency => frequencies.Any(f => comparer.Equals(f, frequency))).ToArray();
            KeepWhere(audiogram, keep);
        }

        /// <summary>
        /// The audiogram on the given frequencies: interpolated between its points (on a linear or a
        /// logarithmic frequency axis) and flat outside them. Tags of points that stay are kept.
        /// </summary>
        public static Audiogram InterpolateAudiogram(this Audiogram audiogram, double[] frequencies, bool linear)
        {
            var method = linear ? Galmeria.Phoenix.SpectrumExtensions.InterpolationMethod.Linear : Galmeria.Phoenix.SpectrumExtensions.InterpolationMethod.Log10;
            var comparer = new DoubleComparer(3);
            return new Audiogram
            {
                Frequencies = frequencies.ToArray(),
                Values = frequencies.Select(frequency => audiogram.GetValue(frequency, method)).ToArray(),
                MeasurementPointTags = audiogram.MeasurementPointTags?
                    .Where(tag => frequencies.Any(f => comparer.Equals(f, tag.Frequency)))
                    .Select(tag => tag.Copy())
                    .ToArray()
            };
        }

        private static bool IsValidFrequency(Audiogram audiogram, double frequency, AudiogramProcessingConfiguration config)
        {
            var comparer = new DoubleComparer(3);
            var tags = audiogram.MeasurementPointTags?.Where(tag => comparer.Equals(tag.Frequency, frequency)).ToArray();
            if (tags == null || tags.Length == 0)
            {
                return true;
            }

            var validTags = config?.ValidAudiogramMeasurementTags ?? new AudiogramMeasurementTag[0];
            return tags.All(tag => validTags.Contains(tag.MeasurementTag));
        }

        private static void KeepWhere(Audiogram audiogram, IList<bool> keep)
        {
            var comparer = new DoubleComparer(3);
            var removed = audiogram.Frequencies.Where((frequency, index) => !keep[index]).ToArray();
            audiogram.Values = audiogram.Values.Where((value, index) => keep[index]).ToArray();
            audiogram.Frequencies = audiogram.Frequencies.Where((frequency, index) => keep[index]).ToArray();
            if (audiogram.MeasurementPointTags != null)
            {
                audiogram.MeasurementPointTags = audiogram.MeasurementPointTags
                    .Where(tag => !removed.Any(f => comparer.Equals(f, tag.Frequency)))
                    .ToArray();
            }
        }
    }
}
