/*
 * Resamples input signals and picks the single active ear-level signal from an input signal.
 * ISToFrequencies builds a new signal with the copy constructor and resamples the main and other
 * signals, leaving nulls null. Both GetActiveInputSource overloads apply the same selection rule;
 * one also reports which source matched.
 */
using System;
using System.Globalization;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    public static class InputSignalExtensions
    {
        public static InputSignal ISToFrequencies(this InputSignal inputSignal, double[] frequencies)
        {
            return new InputSignal(inputSignal) { MainSignal = inputSignal.MainSignal != null ? inputSignal.MainSignal.ASToFrequencies(frequencies) : null,
                OtherSignal = inputSignal.OtherSignal != null ? inputSignal.OtherSignal.ASToFrequencies(frequencies) : null };
        }
        public static AcousticalSignal GetActiveInputSource(this InputSignal inputSignal, out InputSource inputSource)
        {
            // Main is chosen only when it is EarDrum or EarCanal and Other is NoSource. For
            // example, Main=EarCanal with Other=NoSource returns MainSignal with inputSource
            // EarCanal. The returned signal is not checked for null.
            if (((inputSignal.MainSource == InputSource.EarDrum) || (inputSignal.MainSource == InputSource.EarCanal)) &&
              (inputSignal.OtherSource == InputSource.NoSource))
            {
                inputSource = inputSignal.MainSource;
                return inputSignal.MainSignal;
            }

            // Mirror case: Other is chosen only when Main is NoSource.
            if (((inputSignal.OtherSource == InputSource.EarDrum) || (inputSignal.OtherSource == InputSource.EarCanal)) &&
                (inputSignal.MainSource == InputSource.NoSource))
            {
                inputSource = inputSignal.OtherSource;
                return inputSignal.OtherSignal;
            }

            // Every other combination throws: both sources set, both NoSource, or any source other
            // than EarDrum or EarCanal.
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, @"Invalid source of main and / or other signals: Simulation currently supports only exactly one {0} or {1} signal.", InputSource.EarDrum.ToString(), InputSource.EarCanal.ToString()), "inputSignal");
        }
        /// <summary>
        /// Same selection without reporting the source; keep its conditions in step with the
        /// overload above.
        /// </summary>
        public static AcousticalSignal GetActiveInputSource(this InputSignal inputSignal)
        {
            if (((inputSignal.MainSource == InputSource.EarDrum) || (inputSignal.MainSource == InputSource.EarCanal)) &&
              (inputSignal.OtherSource == InputSource.NoSource))
            {
                return inputSignal.MainSignal;
            }

            if (((inputSignal.OtherSource == InputSource.EarDrum) || (inputSignal.OtherSource == InputSource.EarCanal)) &&
                (inputSignal.MainSource == InputSource.NoSource))
            {
                return inputSignal.OtherSignal;
            }

            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, @"Invalid source of main and / or other signals: Simulation currently supports only exactly one {0} or {1} signal.", InputSource.EarDrum.ToString(), InputSource.EarCanal.ToString()), "inputSignal");
        }
    }

}
