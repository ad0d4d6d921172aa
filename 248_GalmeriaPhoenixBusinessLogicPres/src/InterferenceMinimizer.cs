// Own code: the interference minimizer the end-step gain takes for microphone programs, which nothing implemented, written
// from its caller and the method contracts beside it.
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Where the instrument's sound meets the sound coming in through the vent at about the same level, the two interfere;
    /// there the gain is taken down so the direct sound carries the band. An open dome lets the low frequencies in: its
    /// bands up to the close frequency are closed. With other earpieces, a band whose gain for speech does not reach the
    /// minimum insertion gain is brought down to that minimum at every level.
    /// </summary>
    [Export(typeof(IInterferenceMinimizer), IsSingleton = true)]
    internal sealed class InterferenceMinimizer : IInterferenceMinimizer, IInterferenceMinimizerMethods
    {
        /// <summary>The gain row of the speech level (the medium kneepoint).</summary>
        private const int SpeechLevel = 1;

        private readonly ILegalizerLimits legalizerLimits;
        private readonly ICloseFrequencyCalculator closeFrequencyCalculator;

        [ImportingConstructor]
        public InterferenceMinimizer(ILegalizerLimits legalizerLimits, ICloseFrequencyCalculator closeFrequencyCalculator)
        {
            this.legalizerLimits = legalizerLimits;
            this.closeFrequencyCalculator = closeFrequencyCalculator;
        }

        public IReadOnlyList<string> FittingRationale { get; } = new[] { "FVM.FittingRationale.VACPlus", "FVM.FittingRationale.DSL50aAdult", "FVM.FittingRationale.DSL50aPaed", "FVM.FittingRationale.NALNL1", "FVM.FittingRationale.NALNL2", "FVM.FittingRationale.BernafitComfort", "FVM.FittingRationale.BernafitNL", "FVM.FittingRationale.DSESP", "FVM.FittingRationale.DSElin" };

        public void MinimizeInterference(IPrescribeContext prescribeContext, Target target, string rationaleName)
        {
            var instrumentData = prescribeContext.SideInstrument();
            if (instrumentData.InstrumentKey.HasOpenDomeAcoustics())
            {
                MinimizeInterferenceByClosingLFBands(target, instrumentData, prescribeContext);
                return;
            }

            MinimizeInterference(target, target, instrumentData, prescribeContext, legalizerLimits.CreateLegalizerGainLimits(prescribeContext).MinimumGain, false);
        }

        public void MinimizeInterference(Target target, Target speechTarget, InstrumentSelectionData instrumentData, IPrescribeContext prescribeContext, double[] minimumValues, bool assertMinimumGain)
        {
            for (int band = 0; band < minimumValues.Length; band++)
            {
                bool interferes = speechTarget.Gain[SpeechLevel][band] <= minimumValues[band];
                foreach (var gain in target.Gain)
                {
                    if (interferes)
                    {
                        gain[band] = Math.Min(gain[band], minimumValues[band]);
                    }

                    if (assertMinimumGain)
                    {
                        gain[band] = Math.Max(gain[band], minimumValues[band]);
                    }
                }
            }
        }

        /// <summary>
        /// The bands at or below the close frequency get the minimum insertion gain at every level.
        /// </summary>
        public void MinimizeInterferenceByClosingLFBands(Target target, InstrumentSelectionData instrumentData, IPrescribeContext prescribeContext)
        {
            var closeFrequency = closeFrequencyCalculator.CalculateCloseFrequency(instrumentData.InstrumentKey);
            var minimumGain = legalizerLimits.CreateLegalizerGainLimits(prescribeContext).MinimumGain;
            for (int band = 0; band < target.Frequencies.Length && target.Frequencies[band] <= closeFrequency; band++)
            {
                foreach (var gain in target.Gain)
                {
                    gain[band] = minimumGain[band];
                }
            }
        }
    }
}
