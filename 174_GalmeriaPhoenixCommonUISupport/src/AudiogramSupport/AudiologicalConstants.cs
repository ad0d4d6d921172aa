/*
 * Exposes shared read-only sequences: the fixed audiometric frequency list and every value of the
 * two audiogram type enums, for callers that iterate over all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    public static class AudiologicalConstants
    {
        /// <summary>
        /// Eleven values in ascending order, from 125 to 8000.
        /// </summary>
        public static IEnumerable<double> Frequencies { get; } =
            new double[] { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

        /// <summary>
        /// Cast is lazy, so each enumeration reads the enum values again, in the order of their
        /// underlying numbers.
        /// </summary>
        public static IEnumerable<AudiogramType> AudiogramTypes { get; } =
            Enum.GetValues(typeof(AudiogramType)).Cast<AudiogramType>();

        public static IEnumerable<CorrectedAudiogramType> CorrectedAudiogramTypes { get; } =
            Enum.GetValues(typeof(CorrectedAudiogramType)).Cast<CorrectedAudiogramType>();
    }
}
