/*
 * Judges groups of detected instruments using two injected validators, one for generation and one
 * for brand, plus each group's own completeness check. One method decides whether detection can
 * stop, and the other picks the best group to use.
 */
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection
{
    internal sealed class DetectionMonitor : IDetectionMonitor
    {
        private readonly IHearingInstrumentGenerationValidator _hearingInstrumentGenerationValidator;
        private readonly IHearingInstrumentBrandValidator _hearingInstrumentBrandValidator;

        public DetectionMonitor(
            IHearingInstrumentGenerationValidator hearingInstrumentGenerationValidator,
            IHearingInstrumentBrandValidator hearingInstrumentBrandValidator)
        {
            _hearingInstrumentGenerationValidator = hearingInstrumentGenerationValidator;
            _hearingInstrumentBrandValidator = hearingInstrumentBrandValidator;
        }

        /// <summary>
        /// Returns true as soon as one group is complete and passes both validators, because Any
        /// stops at that group; an empty sequence gives false.
        /// </summary>
        public bool ShouldCancelDetection(IEnumerable<InstrumentsGroup> detectedInstruments)
        {
            return detectedInstruments.Any(
                x =>
                    x.IsGroupComplete()
                    && _hearingInstrumentGenerationValidator.IsValid(x)
                    && _hearingInstrumentBrandValidator.IsValid(x));
        }

        /// <summary>
        /// Sorts by generation validity, then brand validity, then completeness, so a valid but
        /// incomplete group outranks a complete group with the wrong generation. The chosen group
        /// may fail every check, and the result is null only when the input is empty.
        /// </summary>
        public InstrumentsGroup? FindCompletePair(IEnumerable<InstrumentsGroup> detectedInstruments)
        {
            return detectedInstruments
                .OrderByDescending(x => _hearingInstrumentGenerationValidator.IsValid(x))
                .ThenByDescending(x => _hearingInstrumentBrandValidator.IsValid(x))
                .ThenByDescending(x => x.IsGroupComplete())
                .FirstOrDefault();
        }
    }
}
