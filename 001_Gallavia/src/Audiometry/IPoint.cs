using System;

namespace Gallavia.Audiometry
{
    public interface IPoint
    {
        /// <summary>
        /// Curves match this by reference against their own frequency set.
        /// </summary>
        IFrequency frequency { get; }

        // dB represents standard decibel units: decibels HL or other
        float dB { get; }

        String ToString();
    }
}
