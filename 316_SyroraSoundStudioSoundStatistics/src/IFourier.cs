/*
 * Declares two FFT entry points: Bluestein over a complex array and radix-2 over a complex list.
 */
namespace Syrora.SoundStudio.SoundStatistics
{
    using System.Collections.Generic;
    using System.Numerics;

    public interface IFourier
    {
        void BluesteinFFT(Complex[] samplesBuffer);

        void Radix2FFT(IList<Complex> samplesBuffer);
    }
}
