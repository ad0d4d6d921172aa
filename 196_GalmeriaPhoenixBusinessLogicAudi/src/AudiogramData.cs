namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine
{
    using Galmeria.Phoenix;
    using Syrora.AudiologyService;

    /// <summary>
    /// The audiograms of one side of a client, as the audiogram processing works on them: the
    /// measured (normal) audiograms, the in-situ audiogram and the flags choosing which are used.
    /// </summary>
    public class AudiogramData
    {
        public AudiogramData(ClinicalPatientData clinicalPatient, StrictSide side, AudiogramProcessingConfiguration configuration)
        {
            NormalAudiograms = clinicalPatient?.MeasuredAudiograms?.Value(side);
            InSituAudiogram = clinicalPatient?.InSituAudiometry?.Audiogram?.Value(side);
            UseInSituAudiogram = clinicalPatient?.InSituAudiometry?.UseInSituAudiogram ?? false;
            IsBCAudiogramExcluded = clinicalPatient?.IsBCAudiogramExcluded?.Value(side) ?? false;
        }

        public AudiogramSet NormalAudiograms { get; }

        public Audiogram InSituAudiogram { get; }

        public bool UseInSituAudiogram { get; }

        public bool IsBCAudiogramExcluded { get; }
    }
}
