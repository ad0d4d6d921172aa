// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Entities;
// using Galmeria.Phoenix.BusinessLogic.ProgramEngineInterface.Entities;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces.Transformers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Exported the same way as the other noise-suppression transformers, with one shared instance
    /// under both contracts.
    /// </summary>
    [Export(typeof(INoiseSuppressionTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    class NoiseSuppressionDynamicNoiseReductionBrandsTransformer : NoiseSuppressionTransformer
    {
        /// <summary>
        /// Narrows the base transformer to just two per-side noise-reduction settings.
        /// </summary>
        protected override string[] TrimmerPaths
        {
            get
            {
                // Both paths sit under HearingInstrument with Side=*, so this list addresses no
                // WholeSystem parameter. {0} stays unformatted in the ProgramSlot segment, and a
                // fresh array is returned per call.
                return new string[]
                {
                    "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=SideableNoiseReductionAttenuation",
                    "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=NoiseSuppression\\Name=SideableDynamicTargetLossCompensation"
                };
            }
        }

        public override string Name
        {
            get
            {
                // Constant name that identifies this transformer among its siblings.
                return "NoiseSuppressionDynamicNoiseReductionBrands";
            }
        }

        /// <summary>
        /// Pure pass-through constructor; the container fills both parameters when it creates the
        /// single instance.
        /// </summary>
        [ImportingConstructor]
        public NoiseSuppressionDynamicNoiseReductionBrandsTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper,
            INoiseSuppressionVariantClassificationProvider variantClassificationProvider) : base(hearingInstrumentTrimmerHelper, variantClassificationProvider)
        {
        }
    }
}
