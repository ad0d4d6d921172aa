/*
 * Transfers the automatic phone program setting between sessions and works out which trimmers
 * count as transferred. Transfer moves the AutoPhoneProgram value for the AutoPhone program on the
 * given side and ignores the program scope. GetTransferResult starts from the helper's transferred
 * paths for the AutoPhoneProgram and MT balance trimmers. It then adds, for each side, the
 * target's AssignAutoPhoneProgram path when the target's assigned program is mapped from the
 * source's, treating AutoPhone as P1 on both sessions.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IAutophoneTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    public class AutophoneTransformer : IAutophoneTransformer
    {
        private const string AutoPhoneProgramTrimmerPath = @"SystemPart=HearingInstrument\Unit=AuxDetection\Name=AutoPhoneProgram";
        private const string AssignAutoPhoneProgramTrimmerPath = @"SystemPart=HearingInstrument\Unit=AuxDetection\Name=AssignAutoPhoneProgram";
        private const string AutophoneMTBalanceTrimmerPath = @"SystemPart=HearingInstrument\Unit=AuxDetection\Name=AutoPhoneMTBalance";
        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;

        [ImportingConstructor]
        public AutophoneTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
        }

        public TransformerScope Scope { get; set; }

        public string Name => "Autophone";

        public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope = null)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData == null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // The source program is passed as null while the target program is fixed to AutoPhone,
            // and the same side is used on both sessions.
            this.hearingInstrumentTrimmerHelper.MoveTrimmerValueIfSourceTrimmerExists(
                sourceSessionData,
                side,
                null,
                targetSessionData,
                side,
                ProgramId.AutoPhone,
                AutoPhoneProgramTrimmerPath);
        }

        public SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap)
        {
            var transferredTrimmerPaths = this.hearingInstrumentTrimmerHelper.GetTransferredTrimmerPaths(sourceSessionData, targetSessionData, programTransferMap, new[] { AutoPhoneProgramTrimmerPath, AutophoneMTBalanceTrimmerPath });
            // Sides come from the target session's instrument selection, and each side is checked
            // on its own.
            foreach (var side in targetSessionData.InstrumentSelection.StrictSides())
            {
                var trimmedAutophonesourceProgram = this.hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, AssignAutoPhoneProgramTrimmerPath, side);
                var trimmedAutophonetargetProgram = this.hearingInstrumentTrimmerHelper.GetTrimmerValue(targetSessionData, AssignAutoPhoneProgramTrimmerPath, side);

                // A side that lacks the assignment on either session adds nothing.
                if (trimmedAutophonesourceProgram != null && trimmedAutophonetargetProgram != null)
                {
                    // Enum.Parse throws ArgumentException if the stored value is not a ProgramId
                    // name.
                    var autoPhoneProgramSource = (ProgramId)Enum.Parse(typeof(ProgramId), trimmedAutophonesourceProgram);
                    autoPhoneProgramSource = this.ConvertAutophoneToP1(autoPhoneProgramSource);
                    var autoPhoneProgramTarget = (ProgramId)Enum.Parse(typeof(ProgramId), trimmedAutophonetargetProgram);
                    autoPhoneProgramTarget = this.ConvertAutophoneToP1(autoPhoneProgramTarget);
                    // Example: the source assigns AutoPhone and the target assigns P1; both become
                    // P1, so the path is added only if the map's entry for target P1 has source
                    // P1.
                    if (programTransferMap.TargetToSourceProgramMap.ContainsKey(autoPhoneProgramTarget) &&
                        programTransferMap.TargetToSourceProgramMap[autoPhoneProgramTarget].SourceProgramId == autoPhoneProgramSource)
                    {
                        // Each match rebuilds the read-only collection with the target's
                        // assignment locator appended.
                        transferredTrimmerPaths =
                            new ReadOnlyCollectionBuilder<string>(transferredTrimmerPaths.Concat(new[] { this.hearingInstrumentTrimmerHelper.GetTrimmer(targetSessionData, AssignAutoPhoneProgramTrimmerPath, side).Locator.ToString() })).ToReadOnlyCollection();
                    }
                }
            }

            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(this.Name, transferredTrimmerPaths);
        }

        /// <summary>
        /// Maps AutoPhone to P1 and returns every other program unchanged, so an AutoPhone
        /// assignment is compared as P1 against the map.
        /// </summary>
        private ProgramId ConvertAutophoneToP1(ProgramId autophoneBaseValue)
        {
            if (autophoneBaseValue == ProgramId.AutoPhone)
            {
                autophoneBaseValue = ProgramId.P1;
            }

            return autophoneBaseValue;
        }

        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            // Only the AutoPhoneProgram trimmer decides the possibility; the MT balance and
            // assignment trimmers are not consulted.
            return this.hearingInstrumentTrimmerHelper.GetTrimmerTransferPossibility(
                sourceSessionData,
                new List<string> { AutoPhoneProgramTrimmerPath });
        }
    }
}
