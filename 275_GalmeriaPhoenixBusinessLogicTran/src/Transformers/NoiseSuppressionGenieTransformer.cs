// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Entities;
// using Galmeria.Phoenix.BusinessLogic.ProgramEngineInterface.Entities;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces.Transformers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Declared internal explicitly, which gives the same visibility as the other transformers'
    /// default access. It is exported under the same two contracts as a singleton.
    /// </summary>
    [Export(typeof(INoiseSuppressionTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    internal class NoiseSuppressionGenieTransformer : NoiseSuppressionTransformer
    {
        /// <summary>
        /// The widest of the three lists, with eleven paths. All of them are under WholeSystem and
        /// carry no Side segment.
        /// </summary>
        protected override string[] TrimmerPaths
        {
            get
            {
                // The NoiseReductionAttenuationInSimple and NoiseReductionAttenuationInComplex
                // names each appear twice, once under Unit=NoiseSuppression and once under
                // Unit=Technical, so both units are covered. SensorFusedAutomatics also appears in
                // the directionality transformer's list. Every path keeps {0} in ProgramSlot, and
                // a new array is built per read.
                return new string[]
                {
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=NoiseManagement",
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=BeamFormerPattern",
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=NoiseReductionAttenuationInSimple",
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=NoiseReductionAttenuationInComplex",
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=Technical\\Name=NoiseReductionAttenuationInSimple",
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=Technical\\Name=NoiseReductionAttenuationInComplex",
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=BeamFormerAndNoiseReductionTransition",
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=BeamFormerAdaptationPerformance",
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=OmniDirectionalityPatterns",
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=DynamicTargetLossCompensation",
                    "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=SensorFusedAutomatics",
                };
            }
        }

        public override string Name
        {
            get
            {
                // Constant identifier that distinguishes this transformer from the two other
                // noise-suppression variants.
                return "NoiseSuppressionGenie";
            }
        }

        /// <summary>
        /// Adds nothing beyond forwarding the container-supplied trimmer helper and classification
        /// provider to the base class.
        /// </summary>
        [ImportingConstructor]
        public NoiseSuppressionGenieTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper,
            INoiseSuppressionVariantClassificationProvider variantClassificationProvider) : base(hearingInstrumentTrimmerHelper, variantClassificationProvider)
        {
        }
    }
}
