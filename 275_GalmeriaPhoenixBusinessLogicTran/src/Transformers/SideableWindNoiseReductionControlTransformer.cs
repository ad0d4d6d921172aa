/*
 * Moves the per-program SideableWindNoiseReductionControl trimmer of the NoiseSuppression unit
 * into NewSideableWindNoiseReductionControl. The mapping is fixed in the constructor and used by
 * the inherited transfer.
 */
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    [Export(typeof(IBetweenVariabilityTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    public class SideableWindNoiseReductionControlTransformer : BetweenVariabilitySideableTransformer, IBetweenVariabilityTransformer
    {
        /// <inheritdoc />
        public override string Name => "SideableWindNoiseReductionControl";

        /// <inheritdoc />
        [ImportingConstructor]
        public SideableWindNoiseReductionControlTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper) : base(hearingInstrumentTrimmerHelper)
        {
            // The inherited TransferredTrimmer is set once here and never changed, so every call
            // of this singleton uses these paths. They differ only in the name segment.
            TransferredTrimmer.OldTrimmer = "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=SideableWindNoiseReductionControl";
            TransferredTrimmer.NewTrimmer = "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=NewSideableWindNoiseReductionControl";
            TransferredTrimmer.OldFeatureName = "SideableWindNoiseReductionControl";
            TransferredTrimmer.NewFeatureName = "NewSideableWindNoiseReductionControl";
        }
    }
}
