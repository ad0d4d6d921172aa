using System;
using System.Collections.Generic;
using System.Numerics;
using Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspAnalysis;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    /// <summary>
    ///     Factory for <see cref="DspAuxIirSimulationBlock" />
    /// </summary>
    class DspAuxIirSimulationBlockFactory : SimulationBlockFactoryBase<DspAuxIirSettings>
    {
        #region Public methods

        /// <summary>
        ///     Creates an instance of <see cref="DspAuxIirSimulationBlock" />
        /// </summary>
        /// <param name="settings">The settings to be used</param>
        /// <returns>New instance of <see cref="DspAuxIirSimulationBlock" /></returns>
        public override ISimulationBlock Create(Settings settings)
        {
            return new DspAuxIirSimulationBlock(settings as DspAuxIirSettings);
        }

        #endregion
    }

    /// <summary>
    ///     Representation of <see cref="DspAuxIirSimulationBlock" />, giving control of aux IIR
    /// </summary>
    class DspAuxIirSimulationBlock : ISimulationBlock
    {
        /// <summary>
        /// Creates an instance of <see cref="DspAuxIirSimulationBlock"/>
        /// </summary>
        /// <param name="settings">The IIR settings</param>
        internal DspAuxIirSimulationBlock(DspAuxIirSettings settings)
        {
            this.settings = settings;
        }

        /// <inheritdoc />
        /// <remarks>The filters is applies as a inverse of a Z filter</remarks>
        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            // The values are changed in place and the same input signal instance is returned.
            var values = (inputGeneric as SingleChannelComplexVectorSignal)?.Values;
            if (values == null)
                throw new ArgumentException("Input type mismatch! The type should be " +
                                            typeof(SingleChannelComplexVectorSignal));


            // When the filter is disabled, the signal passes through unchanged.
            if (settings.AuxIir1Enable)
            {
                var response1 = BiquadResponse(inputGeneric.Frequencies, settings.SamplingFrequency,
                    settings.AuxIir1BiquadCoeffs1);
                var response2 = BiquadResponse(inputGeneric.Frequencies, settings.SamplingFrequency,
                    settings.AuxIir1BiquadCoeffs2);

                MathLibrary.MultiplyElementsInPlace(values, response1);
                MathLibrary.MultiplyElementsInPlace(values, response2);
            }

            return inputGeneric;
        }

        /// <summary>
        /// Solves the biquad filter response at the frequencies. Supports single vector only not the vector of vectors
        /// </summary>
        /// <param name="f">the frequencies</param>
        /// <param name="fs">the sampling frequency</param>
        /// <param name="coeffs">the coefficients of the filter response</param>
        /// <returns>The response of the filter as complex vector</returns>
        private static Complex[] BiquadResponse(double[] f, double fs, double[] coeffs)
        {
            
            //        H = (B(1)+B(2)*exp(-1i*w)+B(3)*exp(-2i*w))./(A(1)+A(2)*exp(-1i*w)+A(3)*exp(-2i*w));
            var response = new Complex[f.Length];

            // The sign is negative, so e1 equals exp(-i*w), where w = 2*pi*f/fs; for example f =
            // fs/4 gives w = pi/2 and e1 = -i.
            var omegaConst = -2 * Math.PI / fs;

            for (var i = 0; i < f.Length; ++i)
            {
                var omega = omegaConst * f[i];
                var e1 = new Complex(Math.Cos(omega), Math.Sin(omega));

                var omega2 = 2*omega;
                var e2 = new Complex(Math.Cos(omega2), Math.Sin(omega2));

                // coeffs must hold at least six values, B0..B2 followed by A0..A2; a denominator
                // that evaluates to zero gives a non-finite result.
                response[i] = (coeffs[0] + coeffs[1] * e1 + coeffs[2] * e2) / (coeffs[3] + coeffs[4] * e1 + coeffs[5] * e2);
                
                
            }

            return response;
        }

        #region Private fields
        
        private readonly DspAuxIirSettings settings;

        #endregion
    }
}
