/*
 * Converts linear amplitudes to decibels relative to full scale, floored at -50 dB, then shifts
 * -50..0 dB onto 0..1; the array overload does this in place in two passes.
 */
#region

using System;

#endregion

namespace Syrora.SoundStudio.SoundStatistics
{
    [Registration.Component(Registration.Lifecycle.Transient, Registration.Ownership.External, typeof (IDeciBelFullScaleConverter))]
    public class DeciBelFullScaleConverter : IDeciBelFullScaleConverter
    {
        // ReSharper disable once InconsistentNaming
        private const float MinDbfs = -50;
        private readonly float minAmplToBeTakenIntoAccount;

        public DeciBelFullScaleConverter()
        {
            // 10^-2.5 is the amplitude of exactly -50 dB, so smaller values, zero included, take
            // the floor rather than reaching log10 of zero.
            minAmplToBeTakenIntoAccount = (float) Math.Pow(10, -2.5);
        }

        public void ToDbfs(float[] amplitudeData)
        {
            // Reduce range of values
            for (int i = 0; i < amplitudeData.Length; i++)
            {
                amplitudeData[i] = (amplitudeData[i]) > minAmplToBeTakenIntoAccount
                    ? 20f*(float) Math.Log10(amplitudeData[i])
                    : MinDbfs;
            }
            // Normalize between 0 and 1
            for (int i = 0; i < amplitudeData.Length; i++)
            {
                amplitudeData[i] = (amplitudeData[i] - MinDbfs)/50f;
            }
        }

        public float ToDbfs(float amplitude)
        {
            // Example: 0.1 gives -20 dB, then (-20 + 50)/50 = 0.6; an amplitude of 1 gives 1.
            return ((amplitude > minAmplToBeTakenIntoAccount ? 20f*(float) Math.Log10(amplitude) : MinDbfs) - MinDbfs)/
                   50f;
        }
    }
}
