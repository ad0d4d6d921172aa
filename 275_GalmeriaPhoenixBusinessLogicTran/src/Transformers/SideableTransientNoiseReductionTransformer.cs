/*
 * Moves the per-program SideableTransientNoiseReduction trimmer of the NoiseSuppression unit into
 * SideableTransientNoiseAttenuation. The mapping is fixed in the constructor and used by the
 * inherited transfer.
 */
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    [Export(typeof(IBetweenVariabilityTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    public class SideableTransientNoiseReductionTransformer : BetweenVariabilitySideableTransformer, IBetweenVariabilityTransformer
    {
        /// <inheritdoc />
        public override string Name => "SideableTransientNoiseReduction";

        /// <inheritdoc />
        [ImportingConstructor]
        public SideableTransientNoiseReductionTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper) : base(hearingInstrumentTrimmerHelper)
        {
            // Both paths keep the ProgramSlot={0} placeholder, so the base fills in the program
            // slot; only the trimmer name changes between the two.
            TransferredTrimmer.OldTrimmer = "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=SideableTransientNoiseReduction";
            TransferredTrimmer.NewTrimmer = "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=SideableTransientNoiseAttenuation";
            TransferredTrimmer.OldFeatureName = "SideableTransientNoiseReduction";
            TransferredTrimmer.NewFeatureName = "SideableTransientNoiseAttenuation";
        }
    }
}
