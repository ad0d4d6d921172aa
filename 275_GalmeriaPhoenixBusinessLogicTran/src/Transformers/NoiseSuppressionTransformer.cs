/*
 * Base for noise-suppression transformers, whose subclasses supply Name and the list of trimmer
 * paths. Transfer and GetTransferResult both depend on CanTransfer, which requires the source and
 * target sessions to agree on whether their supported variant classification is Advanced. When
 * they agree, each listed trimmer is moved from the source program to the target program on the
 * same side, and the result lists the paths the helper reports as transferred. Otherwise nothing
 * is moved and the result carries an empty path list.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    using System;
    // using BusinessLogicCore;
    using Interfaces;
    using Interfaces.Transformers;

    internal abstract class NoiseSuppressionTransformer : INoiseSuppressionTransformer
    {
        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;
        private readonly INoiseSuppressionVariantClassificationProvider variantClassificationProvider;

        public TransformerScope Scope { get; set; }

        /// <summary>
        /// Trimmer paths handled by the subclass. Transfer and GetTransferResult iterate this same
        /// list.
        /// </summary>
        protected abstract string[] TrimmerPaths { get; }

        public abstract string Name { get; }

        protected NoiseSuppressionTransformer(
            IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper,
            INoiseSuppressionVariantClassificationProvider variantClassificationProvider)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
            this.variantClassificationProvider = variantClassificationProvider;
        }

        public void Transfer(
            SessionData sourceSessionData,
            SessionData targetSessionData,
            StrictSide side,
            ProgramTransferInfo? programScope = null)
        {
            if (sourceSessionData is null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData is null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // The signature allows programScope to be omitted, but Transfer reads its source and
            // target programs, so null is rejected here.
            if (programScope is null)
            {
                throw new ArgumentNullException(nameof(programScope));
            }

            if (this.CanTransfer(sourceSessionData, targetSessionData))
            {
                foreach (var trimmerPath in this.TrimmerPaths)
                {
                    // Source and target use the same side; only the sessions and program ids
                    // differ between the two ends of the move.
                    this.hearingInstrumentTrimmerHelper.MoveTrimmerValueIfSourceTrimmerExists(
                        sourceSessionData,
                        side,
                        programScope?.SourceProgram,
                        targetSessionData,
                        side,
                        programScope?.TargetProgram,
                        trimmerPath);
                }
            }
        }

        public SingleFeatureTransferResult GetTransferResult(
            SessionData sourceSessionData,
            SessionData targetSessionData,
            ProgramTransferMap programTransferMap)
        {
            if (sourceSessionData is null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData is null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // When the variants do not match, the result still carries Name but with an empty path
            // list.
            if (this.CanTransfer(sourceSessionData, targetSessionData))
            {
                return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(
                    this.Name,
                    this.hearingInstrumentTrimmerHelper.GetTransferredTrimmerPaths(
                        sourceSessionData,
                        targetSessionData,
                        programTransferMap,
                        this.TrimmerPaths));
            }

            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(
                this.Name,
                Array.Empty<string>());
        }

        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            if (sourceSessionData is null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            // Returns NotPossible for any non-null source without inspecting it.
            return TrimmerTransferPossibility.NotPossible;
        }

        /// <summary>
        /// True when both sessions are Advanced or both are not. For example, an Advanced source
        /// with a target of any other classification gives false, so nothing moves.
        /// </summary>
        private bool CanTransfer(SessionData sourceSessionData, SessionData targetSessionData)
        {
            var isSourceNoiseSuppressionVariantSupported = this.variantClassificationProvider
                .GetSupportedVariantClassification(sourceSessionData) == NoiseSuppressionVariantClassification.Advanced;
            var isTargetNoiseSuppressionVariantSupported = this.variantClassificationProvider
                .GetSupportedVariantClassification(targetSessionData) == NoiseSuppressionVariantClassification.Advanced;

            return isSourceNoiseSuppressionVariantSupported == isTargetNoiseSuppressionVariantSupported;
        }
    }
}
