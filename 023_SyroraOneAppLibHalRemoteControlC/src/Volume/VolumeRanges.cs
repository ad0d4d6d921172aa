using System;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume
{
    /// <summary>
    /// Represents hearing instrument volume range constraints.
    /// </summary>
    public sealed class VolumeRanges
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="minimumValue">Minimum volume value.</param>
        /// <param name="maximumValue">Maximum volume value.</param>
        public VolumeRanges(
            int minimumValue,
            int maximumValue)
        {
            // Equal minimum and maximum are allowed, giving a single-value range such as 5..5.
            if (minimumValue > maximumValue)
            {
                throw new ArgumentException($"Minimum value can't be bigger than maximum {maximumValue}");
            }

            // Properties are read-only, so the minimum never exceeds the maximum after
            // construction.
            MinimumValue = minimumValue;
            MaximumValue = maximumValue;
        }

        public int MinimumValue { get; }
        public int MaximumValue { get; }
    }
}
