/*
 * Applies per-channel calibration input corrections to a single- or dual-channel complex matrix
 * signal. Simulate unpacks the signal into an array of channel matrices and pairs channel 0 with
 * CalibInputCorrectionFront and channel 1 with CalibInputCorrectionRear. The static Simulate then
 * scales each channel in place, and the instance method records the results as probes and rebuilds
 * a signal with the same channel count. The factory passes its settings on with an as cast, so
 * settings of another type reach the block as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    internal class DspInputCorrectionSimulationBlockFactory : SimulationBlockFactoryBase<DspInputCorrectionSettings>
    {
        public override ISimulationBlock Create(Settings settings)
        {
            return new DspInputCorrectionSimulationBlock(settings as DspInputCorrectionSettings);
        }
    }

    internal class DspInputCorrectionSimulationBlock : ISimulationBlock
    {
        private readonly DspInputCorrectionSettings settings;

        internal DspInputCorrectionSimulationBlock(DspInputCorrectionSettings settings)
        {
            this.settings = settings;
        }

        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            // Dual-channel input is split into its channel matrices; anything else is wrapped as a
            // one-element array holding the single-channel Values, which is null when the input is
            // neither type.
            var inputMatrix =
                (inputGeneric as DualChannelComplexMatrixSignal)?.ConvertToChannelArray() ??
                new[] { (inputGeneric as SingleChannelComplexMatrixSignal)?.Values };
                
            
            // Catches both an input of another type and a single-channel signal whose Values is
            // null.
            if (inputMatrix.FirstOrDefault() == null)
            {
                throw new ArgumentException("Input type mismatch! The type should be either " +
                    typeof(DualChannelComplexMatrixSignal).FullName + " or " +
                    typeof(SingleChannelComplexMatrixSignal));
            }

            // Index 0 is front and index 1 is rear, so a single-channel input always receives the
            // front correction.
            var calibInputCorrections = new[] { settings.CalibInputCorrectionFront, settings.CalibInputCorrectionRear };

            var outputMatrix = Simulate(inputMatrix, calibInputCorrections);

            // Single channel
            if (inputMatrix.Length == 1)
            {
                probePoints.AddProbe(settings.ProbeNames, "FilterbankOutput", outputMatrix[0]);
                var returnSignal = new SingleChannelComplexMatrixSignal();
                returnSignal.Values = outputMatrix[0];
                returnSignal.Frequencies = inputGeneric.Frequencies;
                returnSignal.SignalType = inputGeneric.SignalType;
                return returnSignal;
            }
            // Dual channel
            if (inputMatrix.Length == 2)
            {
                probePoints.AddProbe(settings.ProbeNames, "FilterbankOutputFront", outputMatrix[0]);
                probePoints.AddProbe(settings.ProbeNames, "FilterbankOutputRear", outputMatrix[1]);
                var returnSignal = new DualChannelComplexMatrixSignal();
                returnSignal.Front = outputMatrix[0];
                returnSignal.Rear = outputMatrix[1];
                returnSignal.Frequencies = inputGeneric.Frequencies;
                returnSignal.SignalType = inputGeneric.SignalType;
                return returnSignal;
            }
            // Otherwise error
            else
            {
                throw new ArgumentException("the input signal has to contain at least 1 channel");
            }
        }

        /// <summary>
        /// Writes the corrections into the given matrices and returns the same outer array, so the
        /// caller's channel data is changed.
        /// </summary>
        public static Complex[][][] Simulate(Complex[][][] inputMatrix, double[][] calibInputCorrections)
        {
            for (int i = 0; i < inputMatrix.Length; i++)
            {
                MathLibrary.MultiplyAbsoluteVectorOnMatrixColumnsInPlace(inputMatrix[i], calibInputCorrections[i]);
            }

            return inputMatrix;
        }
    }
}
