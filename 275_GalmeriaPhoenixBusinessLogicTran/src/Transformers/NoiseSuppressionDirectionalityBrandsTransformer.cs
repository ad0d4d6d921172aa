// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Entities;
// using Galmeria.Phoenix.BusinessLogic.ProgramEngineInterface.Entities;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces.Transformers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Registered with the composition container under both the noise-suppression and explicit
    /// transformer contracts; IsSingleton means one shared instance serves every importer.
    /// </summary>
    [Export(typeof(INoiseSuppressionTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    class NoiseSuppressionDirectionalityBrandsTransformer : NoiseSuppressionTransformer
    {
        /// <summary>
        /// The only behaviour this subclass changes: the parameter paths handed to the base
        /// transformer, which here are four per-side settings plus one whole-system setting.
        /// </summary>
        protected override string[] TrimmerPaths
        {
            get
            {
                // A new array is built on every read, so a caller that edits it cannot affect
                // later reads. Each path keeps {0} unformatted in its ProgramSlot segment, and the
                // hearing-instrument paths use Side=* rather than naming a single side.
                return new string[]
                {
                    "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=SideableBeamFormerPattern",
                    "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=SideableBeamFormerAndNoiseReductionTransition",
                    "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=SideableOmniDirectionalityPatterns",
                    "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=SideableBeamFormerAdaptationPerformance",
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=SensorFusedAutomatics",
                };
            }
        }

        /// <summary>
        /// Fixed identifier for this transformer; it differs from the names its sibling
        /// transformers return.
        /// </summary>
        public override string Name
        {
            get
            {
                return "NoiseSuppressionDirectionalityBrands";
            }
        }

        /// <summary>
        /// Adds no state of its own: the container supplies both dependencies and they pass
        /// straight to the base class.
        /// </summary>
        [ImportingConstructor]
        public NoiseSuppressionDirectionalityBrandsTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper,
            INoiseSuppressionVariantClassificationProvider variantClassificationProvider) : base(hearingInstrumentTrimmerHelper, variantClassificationProvider)
        {
        }
    }
}
