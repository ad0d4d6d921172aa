/*
 * Maps each input level to a receiver output using the RecSens table, indexed by measured input
 * voltage and then by frequency. For each element, binary search on the sorted axes finds the
 * neighboring voltage rows and frequency columns. Frequency is interpolated on a log scale and
 * level on a linear one. Below the lowest measured voltage the output scales in proportion to the
 * level; above the highest it stays at the top row's value. Frequencies outside the standard grid
 * take the nearest edge column.
 */
namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class ReceiverSimulationBlock : ISimulationBlock
    {
        private readonly ReceiverSettings settings;

        internal ReceiverSimulationBlock(ReceiverSettings settings)
        {
            this.settings = settings;
        }

        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            // The exact type is compared, so even a subclass of SingleChannelDoubleVectorSignal is
            // rejected.
            if (inputGeneric.GetType() != typeof(SingleChannelDoubleVectorSignal))
            {
                throw new ArgumentException("Input type mismatch! The type should be " + typeof(SingleChannelDoubleVectorSignal).FullName);
            }

            var input = inputGeneric as SingleChannelDoubleVectorSignal;
            var result = ApplyReceiverResponse(input.Values, input.Frequencies);

            return new SingleChannelDoubleVectorSignal
            {
                Values = result,
                Frequencies = inputGeneric.Frequencies,
                SignalType = inputGeneric.SignalType
            };
        }

        private double[] ApplyReceiverResponse(double[] inputLevels, double[] frequencies)
        {
            var output = new double[inputLevels.Length];

            for (int itemIndex = 0; itemIndex < inputLevels.Length; itemIndex++)
            {
                var level = inputLevels[itemIndex];
                // Array.BinarySearch needs both MeasurementInputVoltage and
                // StandardSpecificationFrequencies sorted ascending.
                var indices = GetIndices(level, settings.MeasurementInputVoltage);
                var frequency = frequencies[itemIndex];
                var frequencyIndices = GetIndices(frequency, settings.StandardSpecificationFrequencies);

                // Gives one gain per selected voltage row, each interpolated across frequency at
                // this element's frequency.
                var gains = indices.Select(levelIndex =>
                {
                    if (frequencyIndices.Length == 1)
                    {
                        return settings.RecSens[levelIndex][frequencyIndices[0]];
                    }

                    // Log-frequency example: 2000 between 1000 and 4000 gives a weight of ln2/ln4
                    // = 0.5, so y0 = 10 and y1 = 20 give 15.
                    var f0 = settings.StandardSpecificationFrequencies[frequencyIndices[0]];
                    var f1 = settings.StandardSpecificationFrequencies[frequencyIndices[1]];
                    var y0 = settings.RecSens[levelIndex][frequencyIndices[0]];
                    var y1 = settings.RecSens[levelIndex][frequencyIndices[1]];

                    return Interpolate(frequency, f0, f1, y0, y1);
                }).ToArray();

                // With a single index, only a level below the first voltage is extrapolated; an
                // exact match or a level above the last voltage is never below
                // MeasurementInputVoltage[0], so it returns the row gain directly.
                if (indices.Length == 1)
                {
                    var inputVoltage = settings.MeasurementInputVoltage[0];
                    if (level < inputVoltage) // Linear extrapolation: y = xVal * yGain0 / xVal0
                    {
                        output[itemIndex] = gains[0] / inputVoltage * level;
                    }
                    else
                    {
                        output[itemIndex] = gains[0];
                    }
                }
                else
                {
                    var x0 = settings.MeasurementInputVoltage[indices[0]];
                    var x1 = settings.MeasurementInputVoltage[indices[1]];
                    // Level is interpolated linearly: 0.3 between 0.2 and 0.4 with gains 4 and 8
                    // gives 6.
                    output[itemIndex] = Interpolate(level, x0, x1, gains[0], gains[1], false);
                }
            }

            return output;
        }

        /// <summary>
        /// Returns y0 plus the weighted share of (y1 − y0); log weighting is the default, used for
        /// frequency.
        /// </summary>
        private static double Interpolate(double x, double x0, double x1, double y0, double y1, bool useLogInterpolation = true)
        {
            var weight = CalculateWeight(x, x0, x1, useLogInterpolation);
            return y0 + (y1 - y0) * weight;
        }

        /// <summary>
        /// Returns one index for an exact match or a value outside the axis, and two neighboring
        /// indices otherwise. On axis 100, 200, 400: 200 gives {1}, 300 gives {1, 2}, 50 gives {0}
        /// and 500 gives {2}.
        /// </summary>
        private static int[] GetIndices(double value, double[] axis)
        {
            var index = Array.BinarySearch(axis, value);
            int[] indices;

            if (index >= 0)
            {
                indices = new[] { index };
            }
            else
            {
                // The bitwise complement of a negative BinarySearch result is the index of the
                // first element larger than the value.
                index = ~index;
                if (index == 0)
                {
                    indices = new[] { index };
                }
                else if (index == axis.Length)
                {
                    indices = new[] { index - 1 };
                }
                else
                {
                    indices = new[] { index - 1, index };
                }
            }

            return indices;

        }
        /// <summary>
        /// Log weighting needs x, x0 and x1 to be positive, because Math.Log returns NaN or
        /// negative infinity otherwise.
        /// </summary>
        private static double CalculateWeight(double x, double x0, double x1, bool useLogInterpolation)
        {
            if (useLogInterpolation)
            {
                x = Math.Log(x);
                x0 = Math.Log(x0);
                x1 = Math.Log(x1);
            }

            return (x - x0) / (x1 - x0);
        }
    }
}
