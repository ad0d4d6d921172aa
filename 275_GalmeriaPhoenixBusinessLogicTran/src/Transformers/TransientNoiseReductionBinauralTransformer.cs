/*
 * Configures the binaural between-variability transfer for transient noise reduction, whose
 * trimmer is found under an older TransientNoiseReductionBinaural name or a newer
 * TransientNoiseAttenuationBinaural name. No value mapping is set, so values are copied unchanged.
 * The paths keep a {0} placeholder in the ProgramSlot segment. Each feature name appears as a
 * substring of its path, which the result naming relies on.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IBetweenVariabilityTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    public class TransientNoiseReductionBinauralTransformer : BetweenVariabilityBinauralTransformer, IBetweenVariabilityTransformer
    {
        public override string Name => "TransientNoiseReductionBinaural";

        [ImportingConstructor]
        public TransientNoiseReductionBinauralTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper)
            : base(hearingInstrumentTrimmerHelper)
        {
            this.TransferredTrimmer.OldTrimmer = @"SystemPart=WholeSystem\ProgramSlot={0}\Unit=NoiseReduction\Name=TransientNoiseReductionBinaural";
            this.TransferredTrimmer.NewTrimmer = @"SystemPart=WholeSystem\ProgramSlot={0}\Unit=NoiseReduction\Name=TransientNoiseAttenuationBinaural";
            this.TransferredTrimmer.OldFeatureName = "TransientNoiseReductionBinaural";
            this.TransferredTrimmer.NewFeatureName = "TransientNoiseAttenuationBinaural";
        }
    }
}
