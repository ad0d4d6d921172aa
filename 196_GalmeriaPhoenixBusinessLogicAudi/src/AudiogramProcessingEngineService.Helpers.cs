namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine
{
    using System.Linq;
    using Syrora.AudiologyService;

    public partial class AudiogramProcessingEngineService
    {
        /// <summary>
        /// The measurement tags whose points count as measured values: every tag but no-response.
        /// </summary>
        private static AudiogramMeasurementTag[] DefaultValidAudiogramMeasurementTags()
        {
            return System.Enum.GetValues(typeof(AudiogramMeasurementTag))
                .Cast<AudiogramMeasurementTag>()
                .Where(tag => tag != AudiogramMeasurementTag.NoResponse)
                .ToArray();
        }

        /// <summary>
        /// The rationale of the master program of the first side with a selection; without one, the
        /// client's fitting rationale.
        /// </summary>
        private static string GetRationaleName(Sideable<InstrumentSelectionData> instrumentSelectionData, ClinicalPatientData clinicalPatient)
        {
            var rationaleName = instrumentSelectionData?.StrictSides()
                .Select(side => instrumentSelectionData.Value(side)?.Programs?.ProgramSetups?
                    .FirstOrDefault(setup => setup.ProgramId == default(ProgramId))?.RationaleName)
                .FirstOrDefault(name => !string.IsNullOrEmpty(name));
            return rationaleName ?? clinicalPatient?.FittingRationaleId;
        }
    }
}
