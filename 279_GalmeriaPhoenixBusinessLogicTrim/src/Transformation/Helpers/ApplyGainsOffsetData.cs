/*
 * Bundles the inputs of one gain offset pass: the gain matrix, the trimmer arguments, an offset
 * function, and flags for blocked gains, the starting frequency index and very-loud-level changes.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    internal class ApplyGainsOffsetData
    {
        public double[][] InputGains { get; set; }
        public TrimmerArgumentsBase Arguments { get; set; }
        /// <summary>
        /// Derived from Arguments, so it is null when Arguments, its definition or the side is
        /// missing.
        /// </summary>
        public StrictSide? Side => Arguments?.TrimmerDefinition?.Side;
        public Func<int, int, double> GainOffsetFunction { get; set; }
        public bool UpdateGainsBlocked { get; set; }
        public int StartingFrequencyIndex { get; set; }
        public bool CanModifyGainsAtVeryLoudLevel { get; set; }
    }
}
