/*
 * A singleton engine that answers In-Situ Audiometry queries. The safety level and availability
 * come from lazily resolved configuration. Bounds come from one of two injected calculators,
 * chosen by the instrument's hearing device type. GetInSituAudiometryBounds checks availability,
 * picks a calculator and fetches the frequency list and both bound arrays. It then trims them to
 * the unbroken run around the middle frequency where lower stays below upper. It returns null when
 * the instrument is unavailable or the limits conflict at the middle.
 */
using System;
using System.Linq;

using Syrora.MpConfig;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine
{
    [Export(typeof(IInSituAudiometryEngine), IsSingleton = true)]
    public sealed class InSituAudiometryEngineImplementation : IInSituAudiometryEngine, ILoggable
    {
        /// <summary>
        /// Lazy defers building the configuration until Value is first read.
        /// </summary>
        private readonly Lazy<Configuration.IInSituAudiometryConfiguration> configuration;
        private readonly IIsaBoundsCalculator defaultBoundsCalculator;
        private readonly IIsaBoundsCalculator bahsBoundsCalculator;
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public InSituAudiometryEngineImplementation(
            Lazy<Configuration.IInSituAudiometryConfiguration> configuration,
            [Instance("HIPC.HearingDeviceType.HI")] IIsaBoundsCalculator defaultBoundsCalculator,
            [Instance("HIPC.HearingDeviceType.BAHS")] IIsaBoundsCalculator bahsBoundsCalculator,
            [Instance(IsOptional = true)] ILogging<InSituAudiometryEngineImplementation>? logger = null)
        {
            this.configuration = configuration;
            this.defaultBoundsCalculator = defaultBoundsCalculator;
            this.bahsBoundsCalculator = bahsBoundsCalculator;
            // Logging stays null when no logger is registered.
            Logging = logger;
        }

        /// <summary>
        /// Removes the specified in situ audiogram entry for the instrument attached to the session for the side.
        /// </summary>
        /// <param name="session">Current session.</param>
        /// <param name="side">Side to remove.</param>
        public void RemoveInSituAudiogram(SessionData session, StrictSide side)
        {
            var isaData = session.ClientData.ClinicalPatient.InSituAudiometry;

            // This method may be called even if this variant do not support In-Situ Audiometry (e.g. Slim) and
            // may therefore not have prepared the ClientData
            if (isaData is null)
                return;

            // Clears only the given side; the other side's audiogram is kept.
            isaData.Audiogram.Assign(side, null);

            if (isaData.Audiogram.Right is null && isaData.Audiogram.Left is null)
            {
                // Don't use the gain rule when no In Situ audiograms are available
                isaData.UseInSituAudiogram = false;
            }
        }

        /// <summary>
        /// Gets the safety level to use in In-Situ Audiometry.
        /// </summary>
        public double GetInSituAudiometrySafetyLevel()
        {
            return configuration.Value.SoundLevelSafetyLimit;
        }

        public bool IsInSituAudiometryAvailable(HipcConfiguration instrumentKey)
        {
            // A null key short-circuits, so the lazy configuration is not created for it.
            return instrumentKey is not null && configuration.Value.IsInSituAvailable(instrumentKey);
        }

        public InSituAudiometryBounds GetInSituAudiometryBounds(SessionData session, StrictSide side)
        {
            HipcConfiguration hipcConfiguration = session.InstrumentSelection.Value(side).InstrumentKey;

            if (!IsInSituAudiometryAvailable(hipcConfiguration))
                return null;

            var boundsCalculator = GetBoundsCalculatorForDevice(hipcConfiguration);

            double[] fullListOfFrequencies = configuration.Value.GetAvailableFrequencies(hipcConfiguration);

            double[] upper = boundsCalculator.CalculateUpperBound(session, side);
            double[] lower = boundsCalculator.CalculateLowerBound(session, side);

            // The upper and lower arrays are indexed in parallel with the frequencies, so all
            // three must have the same length and order.
            return HandleLimitConflicts(fullListOfFrequencies, upper, lower);
        }

        private IIsaBoundsCalculator GetBoundsCalculatorForDevice(HipcConfiguration instrumentHey)
        {
            // A missing device type is treated as HI; any unknown type throws ArgumentException.
            string hearingDeviceType = instrumentHey.HearingDeviceType() ?? "HIPC.HearingDeviceType.HI";

            return hearingDeviceType switch
            {
                "HIPC.HearingDeviceType.HI" => defaultBoundsCalculator,
                "HIPC.HearingDeviceType.BAHS" => bahsBoundsCalculator,
                _ => throw new ArgumentException($"Don't know how to handle device type {hearingDeviceType}")
            };
        }

        private InSituAudiometryBounds HandleLimitConflicts(double[] frequencies, double[] upper, double[] lower)
        {
            // For 7 frequencies the center is 3; for 6 it is 3, the upper of the two middle
            // entries. At least one frequency is required.
            int centerIndex = frequencies.Length / 2;

            if (upper[centerIndex] <= lower[centerIndex])
            {
                this.Log().Error("Conflicting stimulus limits for In SituAudiometry");
                return null;
            }

            int upperIndex = centerIndex;
            // Walks up from the center while lower stays below upper, stopping at the last index
            // or the first conflict.
            while (upperIndex < frequencies.Length - 1 && lower[upperIndex] < upper[upperIndex])
            {
                upperIndex++;
            }
            // If the walk stopped on a conflict, step back onto the last valid index; if it
            // reached the end while still valid, keep it.
            if (lower[upperIndex] >= upper[upperIndex])
            {
                upperIndex--;
            }

            int lowerIndex = centerIndex;
            // Mirror walk downward. Example with 8 frequencies valid only at indices 1 to 5: the
            // upward walk stops at 6 and steps back to 5, the downward walk stops at 0 and steps
            // up to 1, giving the range 1 to 5.
            while (lowerIndex > 0 && lower[lowerIndex] < upper[lowerIndex])
            {
                lowerIndex--;
            }
            if (lower[lowerIndex] >= upper[lowerIndex])
            {
                lowerIndex++;
            }

            // The same Skip and Take on all three arrays keeps frequencies and limits aligned.
            var outputFrequencies = frequencies.Skip(lowerIndex).Take(upperIndex - lowerIndex + 1).ToArray();
            var outputUpper = upper.Skip(lowerIndex).Take(upperIndex - lowerIndex + 1).ToArray();
            var outputLower = lower.Skip(lowerIndex).Take(upperIndex - lowerIndex + 1).ToArray();

            return new InSituAudiometryBounds(outputFrequencies, outputUpper, outputLower);
        }
    }
}
