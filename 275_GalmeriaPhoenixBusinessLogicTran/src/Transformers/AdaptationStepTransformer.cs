/*
 * Carries a hearing instrument's adaptation settings from a source session to a target session,
 * and what it does depends on whether the source's adaptation mode is "Manual". For a manual
 * source, Transfer switches the target to manual and copies the source start step. For any other
 * non-null mode, Transfer writes "Step3" to the target and remembers the start step the target had
 * before. SetAdaptationStepToDefaultIfSourceInAutomaticMode writes that remembered value back, so
 * it relies on Transfer having run first for the same side and program. GetTransferResult and
 * GetTransferPossibility treat only a manual source as transferable.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IAdaptationStepTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    public class AdaptationStepTransformer : IAdaptationStepTransformer
    {
        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;
        private const string ManualModeName = "Manual";
        private const string ThirdStepName = "Step3";
        private const string StartStepQuery = @"SystemPart=HearingInstrument\Unit=AdaptationManager\Name=StartStep";
        private const string ModeQuery = @"SystemPart=HearingInstrument\Unit=AdaptationManager\Name=Mode";

        /// <summary>
        /// Shared across calls on this singleton instance. It is set only when Transfer sees a
        /// non-manual source, and it holds the target start step from the latest such call, or null
        /// before any.
        /// </summary>
        private string prescribedTargetStartStep;

        public string Name => "AdaptationStep";

        public TransformerScope Scope { get; set; }

        [ImportingConstructor]
        public AdaptationStepTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
        }

        public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData == null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // A null mode value on the source ends the transfer before anything is read from or
            // written to the target.
            var currentSourceAdaptationMode = this.hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, ModeQuery, side, programScope.SourceProgram);
            if (currentSourceAdaptationMode == null)
            {
                return;
            }

            string stepValue;
            if (currentSourceAdaptationMode != ManualModeName)
            {
                // Saved before StartStep is overwritten with "Step3" below, so that the later
                // default call can restore it.
                this.prescribedTargetStartStep = this.hearingInstrumentTrimmerHelper.GetTrimmerValue(targetSessionData, StartStepQuery, side, programScope.TargetProgram);
                stepValue = ThirdStepName;
            }
            else
            {
                // The mode write comes before the step write and is skipped when the target is
                // already manual.
                var currentTargetAdaptationMode = this.hearingInstrumentTrimmerHelper.GetTrimmerValue(targetSessionData, ModeQuery, side, programScope.TargetProgram);
                if (currentTargetAdaptationMode != ManualModeName)
                {
                    this.hearingInstrumentTrimmerHelper.SetValueByTrimmer(targetSessionData, ManualModeName, ModeQuery, side, programScope.TargetProgram);
                }

                stepValue = this.hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, StartStepQuery, side, programScope.SourceProgram);
            }

            this.hearingInstrumentTrimmerHelper.SetValueByTrimmer(targetSessionData, stepValue, StartStepQuery, side, programScope.TargetProgram);
        }

        public void SetAdaptationStepToDefaultIfSourceInAutomaticMode(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope)
        {
            var adaptationModeOnSource = this.hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, ModeQuery, side, programScope.SourceProgram);
            if (adaptationModeOnSource != null && adaptationModeOnSource != ManualModeName)
            {
                // Restores the target start step captured by Transfer; if Transfer never took its
                // non-manual branch, null is passed as the value.
                this.hearingInstrumentTrimmerHelper.SetValueByTrimmer(targetSessionData, this.prescribedTargetStartStep, StartStepQuery, side, programScope.TargetProgram);
            }
        }

        public SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            IEnumerable<string> fullTrimmerTransferList;

            // Read without side or program; a null mode counts as non-manual and yields an empty
            // path list.
            if (this.hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, ModeQuery) != ManualModeName)
            {
                fullTrimmerTransferList = Enumerable.Empty<string>();
            }
            else
            {
                // Reports both target paths, start step and mode, since a manual transfer may
                // write both; Union drops any duplicate path.
                fullTrimmerTransferList = this.hearingInstrumentTrimmerHelper.GetFullTrimmerPaths(targetSessionData, StartStepQuery)
                    .Union(this.hearingInstrumentTrimmerHelper.GetFullTrimmerPaths(targetSessionData, ModeQuery));
            }

            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(this.Name, fullTrimmerTransferList.ToList());
        }

        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            // Any mode other than "Manual", including null, is reported as ProgramNotActive.
            if (this.hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, ModeQuery) == ManualModeName)
            {
                return TrimmerTransferPossibility.TransferPossible;
            }
            else
            {
                return TrimmerTransferPossibility.ProgramNotActive;
            }
        }
    }
}
