#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Syrora.SoundStudio.Helpers;

#endregion

namespace Syrora.SoundStudio.SoundStatistics
{
    /// <summary>
    /// Sums the FFT energy of one chunk into the bands between consecutive edges in FrequencyBins.
    /// </summary>
    [Registration.Component(Registration.Lifecycle.Singleton, Registration.Ownership.Internal,
        typeof (IFourierCalculator))]
    public class FourierCalculator : IFourierCalculator
    {
        private static readonly double[] FrequencyBins = new double[]
        {
            111.4, 140.3, 176.8, 222.7, 280.6, 353.6, 445.4, 561.2, 707.1, 890.9, 1122.5, 1414.2, 1781.8, 2244.9, 2828.4,
            3563.6, 4489.8, 5656.9, 7127.2, 8979.7
        };

        private readonly IFourier fourier;
        private readonly IDeciBelFullScaleConverter converter;
        private readonly bool halfSamples = true;
        private readonly bool powerOfTwo = true;

        //per class instance:
        private int[][] frequenciesInBin;
        private int sampleRate;

        //per full length buffer instance
        private Complex[] samplesBuffer;
        private int samplesPerBin;

        private int samplesForCalc;

        public FourierCalculator(IFourier fourier, IDeciBelFullScaleConverter converter)
        {
            this.fourier = fourier;
            this.converter = converter;
        }

        public int FrequencyBinCount
        {
            // N band edges define N-1 bands.
            get { return FrequencyBins.Length - 1; }
        }

        /// <summary>
        /// Returns an empty array before Initialize or for an empty buffer, and all zeros when the
        /// buffer is too short for the chunk requested.
        /// </summary>
        public float[] GetFrequencyAmplitudeForBin(int binNumber, float[] buffer)
        {
            Validate.ArgumentIsNotNull(buffer, "buffer");
            if (samplesBuffer == null)
            {
                return new float[0];
            }
            if (buffer.Length < 1)
            {
                return new float[0];
            }
            // Chunk binNumber covers samples [binNumber*samplesPerBin,
            // (binNumber+1)*samplesPerBin).
            if (buffer.Length < samplesPerBin + binNumber*samplesPerBin)
            {
                return new float[FrequencyBinCount];
            }

            return CalculateFrequencyAmplitudeForBin(binNumber, buffer);
        }

        /// <summary>
        /// it allows to update amplitude data buffer, which is being passed into calculate function.
        /// </summary>
        /// <param name="samplesPerBin">it's amound of values, which belongs to a single bin</param>
        /// <param name="sampleRate">sample rate of the full buffer, which will be passed</param>
        public void Initialize(int samplesPerBin, int sampleRate)
        {
            this.samplesPerBin = samplesPerBin;
            this.sampleRate = sampleRate;
            samplesBuffer = new Complex[samplesPerBin];
            // This replaces the samplesBuffer assigned just above with one of size samplesForCalc.
            frequenciesInBin = GetFrequenciesInBin();
        }

        private float[] CalculateFrequencyAmplitudeForBin(int binNumber, float[] buffer)
        {
            // Takes every second sample, which halves the effective sample rate;
            // CalculateFrequencyScale compensates for this.
            int cSampleStep = halfSamples ? 2 : 1;
            for (int i = 0; i < samplesForCalc; i++)
            {
                float value = buffer[binNumber*samplesPerBin + i*cSampleStep];
                samplesBuffer[i] = new Complex(value, 0);
            }
            if (powerOfTwo)
            {
                fourier.Radix2FFT(samplesBuffer);
            }
            else
            {
                fourier.BluesteinFFT(samplesBuffer);
            }

            // Each band's amplitude is the root of the summed squared magnitudes of the FFT
            // indices that fall inside it.
            var rawAmplitudeData = frequenciesInBin
                .Select(fb => (float) Math.Sqrt(fb
                    .Select(i => Math.Pow(samplesBuffer[i].Magnitude, 2))
                    .Sum()))
                .ToArray();

            // Normalize, make sensitive to ultrasound
            for (int i = 0; i < rawAmplitudeData.Length; i++)
            {
                rawAmplitudeData[i] /= samplesBuffer.Length;
                rawAmplitudeData[i] *= 2; // aims to create 100% scale, since high frequencies are filtered out
            }

            converter.ToDbfs(rawAmplitudeData);

            return rawAmplitudeData;
        }

        private IList<double> CalculateFrequencyScale(int size, int sampleRate)
        {
            // Decimating by 2 halves the effective rate; the resolution is rate/size Hz per index.
            sampleRate = halfSamples ? sampleRate/2 : sampleRate;
            List<double> frequencies = new List<double>(size);
            int halfSize = size >> 1;
            double coeff = (double) sampleRate/size;
            double temp = 0;
            for (int i = 0; i <= halfSize; ++i)
            {
                frequencies.Add(temp);
                temp += coeff;
            }
            // The upper half of the FFT output holds negative frequencies; bands match on
            // Math.Abs, so both halves are counted.
            temp = -(double) (halfSize - 1)*sampleRate/size;
            for (int i = halfSize + 1; i < size; ++i)
            {
                frequencies.Add(temp);
                temp += coeff;
            }
            return frequencies;
        }

        private int[][] GetFrequenciesInBin()
        {
            //the samples per bin size calculated above is base for calculating frequency scale
            // but since we take into account only half of calculated values.
            samplesForCalc = CalculateSamplesForCalculation(samplesPerBin, halfSamples, powerOfTwo);
            samplesBuffer = new Complex[samplesForCalc];

            int[][] result = new int[FrequencyBinCount][];

            IList<double> frequencies = CalculateFrequencyScale(samplesForCalc, sampleRate);

            for (int bin = 0; bin < FrequencyBinCount; bin++)
            {
                result[bin] = Enumerable.Range(0, frequencies.Count)
                    .Where(i => Math.Abs(frequencies[i]) >= FrequencyBins[bin] &&
                                Math.Abs(frequencies[i]) <= FrequencyBins[bin + 1])
                    .ToArray();
            }

            return result;
        }

        private int CalculateSamplesForCalculation(int samplesPerBin, bool halfSamples, bool powerOfTwo)
        {
            int calcSamples = samplesPerBin;
            if (halfSamples)
            {
                // Round up, for example 1025 samples give 513.
                calcSamples = (samplesPerBin + 1) / 2;
            }
            if (powerOfTwo)
            {
                int i = 1;
                while (i <= calcSamples)
                {
                    i <<= 1;
                }

                // Since samples should be powered by 2, we find
                // the upper limit and apply half of that upper
                // value. We can use the instead of the samples
                // on the right side of the upper limit.
                // For 10 samples the upper limit will be 16, however
                // we can use only 8, in order to hit required factor.
                calcSamples = i >> 1;
            }
            return calcSamples;
        }
    }
}
