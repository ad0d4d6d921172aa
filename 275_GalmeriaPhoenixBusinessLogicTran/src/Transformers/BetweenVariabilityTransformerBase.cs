/*
 * Shared logic for features whose trimmer can live under an older or a newer path, depending on
 * the session's variability. A subclass fills the nested utility's two paths, its feature names
 * and an optional value mapping in its constructor. TransferInternal then checks the sessions,
 * skips sources that lack both paths, and copies the value from whichever path each session has.
 * GetTransferResult asks the utility for the transferred paths and the feature name to report, and
 * GetTransferPossibility reports TransferPossibleBetweenVariabilities for any non-null source.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;

    public abstract class BetweenVariabilityTransformerBase
    {
        protected BetweenVariabilityTransformerBase(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper)
        {
            // The utility starts with no paths; the derived constructor runs after this one and
            // must set them before any transfer.
            this.TransferredTrimmer = new TransferredTrimmerUtility(hearingInstrumentTrimmerHelper);
        }

        protected TransferredTrimmerUtility TransferredTrimmer { get; }

        public TransformerScope Scope { get; set; }

        /// <summary>
        /// Has no setter, so it stays null unless a subclass overrides it.
        /// </summary>
        public virtual string Name { get; }

        /// <summary>
        /// A null side addresses trimmers without a side; the binaural subclass passes null.
        /// </summary>
        protected void TransferInternal(SessionData sourceSessionData, SessionData targetSessionData, StrictSide? side, ProgramTransferInfo programTransferInfo = null)
        {
            this.ValidateTransfer(sourceSessionData, targetSessionData, programTransferInfo);
            // A trimmer counts as available only with a non-empty value, so a source with neither
            // path set leaves the target untouched.
            if (this.TransferredTrimmer.IsSourceSessionTrimmerNotAvailable(sourceSessionData, side, programTransferInfo))
            {
                return;
            }

            this.TransferredTrimmer.Transfer(sourceSessionData, targetSessionData, side, programTransferInfo);
        }

        /// <summary>
        /// The program info is not checked here; a null value flows on, and every program argument
        /// below then becomes null.
        /// </summary>
        private void ValidateTransfer(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferInfo programTransferInfo)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData == null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }
        }

        public virtual SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData == null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            return this.TransferredTrimmer.CreateSingleFeatureTransferResult(sourceSessionData, targetSessionData, programTransferMap);
        }

        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            // Once the source is non-null, the answer does not depend on the session's contents.
            return TrimmerTransferPossibility.TransferPossibleBetweenVariabilities;
        }

        /// <summary>
        /// Holds the paths and feature names configured by a subclass, and does the value copy and
        /// result building against them.
        /// </summary>
        protected class TransferredTrimmerUtility
        {
            private IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;

            public string OldTrimmer { get; set; }

            public string NewTrimmer { get; set; }

            public string OldFeatureName { get; set; }

            public string NewFeatureName { get; set; }

            /// <summary>
            /// Optional translation from source values to target values; when it is null or lacks a
            /// key, the source value is written unchanged.
            /// </summary>
            public Dictionary<string, string> MappedValues { get; set; }

            public TransferredTrimmerUtility(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper)
            {
                this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
            }

            /// <summary>
            /// A missing trimmer and an empty value both count as unavailable.
            /// </summary>
            private bool IsTrimmerAvailable(SessionData sessionData, string trimmerPath, StrictSide? side = null, ProgramId? programId = null)
            {
                var trimmer = this.hearingInstrumentTrimmerHelper.GetTrimmer(sessionData, trimmerPath, side, programId);
                return !string.IsNullOrEmpty(trimmer?.Value);
            }

            /// <summary>
            /// True only when neither the old nor the new path has a value on the source for the
            /// given side and source program.
            /// </summary>
            public bool IsSourceSessionTrimmerNotAvailable(SessionData sourceSessionData, StrictSide? side, ProgramTransferInfo programTransferInfo)
            {
                return !(this.IsTrimmerAvailable(sourceSessionData, this.OldTrimmer, side, programTransferInfo?.SourceProgram) ||
                         this.IsTrimmerAvailable(sourceSessionData, this.NewTrimmer, side, programTransferInfo?.SourceProgram));
            }

            public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide? side, ProgramTransferInfo programTransferInfo)
            {
                // Each session is checked on its own, preferring the new path. Example: a source
                // with only the old path and a target with the new one reads the old path and
                // writes the new one.
                var sourceTrimmer = this.IsTrimmerAvailable(sourceSessionData, this.NewTrimmer, side, programTransferInfo?.SourceProgram) ? this.NewTrimmer : this.OldTrimmer;
                var targetTrimmer = this.IsTrimmerAvailable(targetSessionData, this.NewTrimmer, side, programTransferInfo?.TargetProgram) ? this.NewTrimmer : this.OldTrimmer;

                var sourceVariability = this.hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, sourceTrimmer, side, programTransferInfo?.SourceProgram);
                // Example: with MappedValues holding "A" to "B", a source value "A" is written as
                // "B", and any other value is copied as is.
                var targetVariability = this.MappedValues?.ContainsKey(sourceVariability) == true ? this.MappedValues[sourceVariability] : sourceVariability;

                this.hearingInstrumentTrimmerHelper.SetValueByTrimmer(targetSessionData, targetVariability, targetTrimmer, side, programTransferInfo?.TargetProgram);
            }

            public SingleFeatureTransferResult CreateSingleFeatureTransferResult(
                    SessionData sourceSessionData,
                    SessionData targetSessionData,
                    ProgramTransferMap programTransferMap)
            {
                IReadOnlyCollection<string> transferredTrimmerPaths;
                string transferredFeatureName;
                // Availability is judged from the first selected side and program P1 only, and
                // that answer is applied to the whole result.
                var strictSide = sourceSessionData.InstrumentSelection.StrictSides().First();
                var isNewTrimmerAvailableOnSourceSession = this.IsTrimmerAvailable(sourceSessionData, this.NewTrimmer, strictSide, ProgramId.P1);
                var isNewTrimmerAvailableOnTargetSession = this.IsTrimmerAvailable(targetSessionData, this.NewTrimmer, strictSide, ProgramId.P1);
                // The two sessions use different paths, so the source path is paired with the
                // target path and the fixed name FeatureTransferredBetweenVariabilities is
                // reported.
                if (isNewTrimmerAvailableOnSourceSession != isNewTrimmerAvailableOnTargetSession)
                {
                    var sourceTrimmer = isNewTrimmerAvailableOnSourceSession ? this.NewTrimmer : this.OldTrimmer;
                    var targetTrimmer = isNewTrimmerAvailableOnTargetSession ? this.NewTrimmer : this.OldTrimmer;
                    transferredTrimmerPaths = this.hearingInstrumentTrimmerHelper.GetTransferredTrimmerPaths(sourceSessionData, targetSessionData, programTransferMap, sourceTrimmer, targetTrimmer);
                    transferredFeatureName = "FeatureTransferredBetweenVariabilities";
                }
                else
                {
                    // Both sessions use the same kind of path, so both paths are passed. The
                    // feature name is found by a substring match of NewFeatureName against the
                    // result paths; with no match, including an empty list, OldFeatureName is
                    // reported.
                    transferredTrimmerPaths = this.hearingInstrumentTrimmerHelper.GetTransferredTrimmerPaths(sourceSessionData, targetSessionData, programTransferMap, new[] { this.OldTrimmer, this.NewTrimmer });
                    transferredFeatureName = transferredTrimmerPaths.Any(path => path.Contains(this.NewFeatureName)) ? this.NewFeatureName : this.OldFeatureName;
                }

                return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(transferredFeatureName, transferredTrimmerPaths);
            }
        }
    }
}
