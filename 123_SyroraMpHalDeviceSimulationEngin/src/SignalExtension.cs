using System;
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Signal type extension methods
    /// </summary>
    static class SignalExtension
    {
        #region Signal type converters

        /// <summary>
        /// Converts a <see cref="DualChannelSignal{T}"/> to a two element array. If <see cref="DualChannelSignal{T}.Rear"/> is <see langword="null"/>, results in a single element array
        /// </summary>
        /// <typeparam name="T">The type of the signals inside  <see cref="DualChannelSignal{T}"/></typeparam>
        /// <param name="signal">The <see cref="DualChannelSignal{T}"/> instance to be converted </param>
        /// <returns>A two element array</returns>
        [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
        public static T[] ConvertToChannelArray<T>(this DualChannelSignal<T> signal)
        {
            // Front is always included even if null; only Rear decides the array length of one or
            // two.
            return signal.Rear != null ? new[] { signal.Front, signal.Rear } : new[] { signal.Front };
        }

        /// <summary>
        /// Creates a deep copy of the instance and all the child instances
        /// </summary>
        /// <param name="signal">The signal instance to be copied</param>
        /// <returns>A deep copy of the instance</returns>
        public static Signal DeepCopy(this Signal signal)
        {
            // Case order matters: the directionality-gains signal must be matched before
            // SingleChannelComplexMatrixSignal, or a derived instance would be copied as its base
            // type and lose its gains.
            switch (signal)
            {
                case SingleChannelComplexVectorSignal s:
                    return new SingleChannelComplexVectorSignal
                    {
                        Frequencies = s.Frequencies.DeepCopy(),
                        SignalType = s.SignalType,
                        Values = s.Values.DeepCopy()
                    };
                case EmptySignal s:
                    // An empty signal is returned as the same instance, not a copy.
                    return s;
                case SingleChannelDoubleVectorSignal s:
                    return new SingleChannelDoubleVectorSignal
                    {
                        Frequencies = s.Frequencies.DeepCopy(),
                        SignalType = s.SignalType,
                        Values = s.Values.DeepCopy()
                    };
                case DualChannelComplexVectorSignal s:
                    return new DualChannelComplexVectorSignal
                    {
                        Frequencies = s.Frequencies.DeepCopy(),
                        SignalType = s.SignalType,
                        Front = s.Front.DeepCopy(),
                        Rear = s.Rear?.DeepCopy()
                    };
                case DualChannelComplexMatrixSignal s:
                    return new DualChannelComplexMatrixSignal
                    {
                        Frequencies = s.Frequencies.DeepCopy(),
                        SignalType = s.SignalType,
                        Front = s.Front.DeepCopy(),
                        Rear = s.Rear?.DeepCopy()
                    };
                case SingleChannelComplexMatrixSignalWithDirectionalityGains s:
                    return new SingleChannelComplexMatrixSignalWithDirectionalityGains
                    {
                        Frequencies = s.Frequencies.DeepCopy(),
                        SignalType = s.SignalType,
                        Values = s.Values.DeepCopy(),
                        DirectionalityMaxGain = s.DirectionalityMaxGain.DeepCopy()
                    };
                case SingleChannelComplexMatrixSignal s:
                    return new SingleChannelComplexMatrixSignal
                    {
                        Frequencies = s.Frequencies.DeepCopy(),
                        SignalType = s.SignalType,
                        Values = s.Values.DeepCopy()
                    };
                default:
                    // Any new signal type must be added here or copying it throws.
                    throw new ArgumentException("signal type not supported: " + signal);
            }
        }

        #endregion
    }
}
