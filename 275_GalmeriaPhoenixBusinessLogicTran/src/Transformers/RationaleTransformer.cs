/*
 * Carries the fitting rationale of a source program over to the target session and re-runs
 * prescription for the target when the rationale changes. Transfer may first copy the source
 * program's rationale name into the client's FittingRationaleId. It then sets the target program's
 * RationaleName, but only when the two names differ and the target instrument lists the source
 * rationale as available. Finally it calls the represcribe engine for that one side and program
 * slot. GetTransferResult reports without trimmers, flagging whether any side's default-program
 * rationale matches between the sessions.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    using System;
    using System.Linq;
    // using global::Phoenix.CoreContracts.Extensions;
    using Composition;
    // using BusinessLogicCore;
    using Interfaces;
    using ReprescribeEngine;

    using Syrora.MpConfig;

    [Export(typeof(IRationaleTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    internal class RationaleTransformer : IRationaleTransformer
    {
        private readonly IReprescribeEngine represcribeEngine;
        private readonly IRationaleAvailabilityChecker rationaleAvailabilityChecker;
        private readonly IQueryVariabilityModel queryVariabilityModel;

        public TransformerScope Scope { get; set; }

        public string Name => "Rationale";

        [ImportingConstructor]
        public RationaleTransformer(
            IReprescribeEngine represcribeEngine,
            IRationaleAvailabilityChecker rationaleAvailabilityChecker,
            IQueryVariabilityModel queryVariabilityModel)
        {
            this.represcribeEngine = represcribeEngine;
            this.rationaleAvailabilityChecker = rationaleAvailabilityChecker;
            this.queryVariabilityModel = queryVariabilityModel;
        }

        public void Transfer(
            SessionData sourceSessionData,
            SessionData targetSessionData,
            StrictSide side,
            ProgramTransferInfo programScope)
        {
            if (sourceSessionData is null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData is null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // The client-level FittingRationaleId is set only for a target equal to the default
            // ProgramId and when the FSVM.FittingRationaleAssignment variant includes
            // RationalePerHI. The program-level transfer below runs in every case.
            if (programScope.TargetProgram == default(ProgramId) && 
                this.queryVariabilityModel.GetVariant("FSVM.FittingRationaleAssignment").Contains("FSVM.FittingRationaleAssignment.RationalePerHI"))
            {
                targetSessionData.ClientData.ClinicalPatient.FittingRationaleId =
                    this.rationaleAvailabilityChecker.GetProgramRationaleName(sourceSessionData.InstrumentSelection.Value(side), programScope.SourceProgram);
            }

            // Source and target use the same side. Each guard inside this call can end the
            // transfer without making changes.
            this.ReprescribeTargetWithSourceRationale(sourceSessionData, side, programScope.SourceProgram, targetSessionData, side, programScope.TargetProgram);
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

            // The flag is true as soon as one side of the source selection has the same
            // default-program rationale name in both sessions, compared with ==. The target
            // selection is indexed with the source's sides.
            return SingleFeatureTransferResult.CreateSingleFeatureTransferResultWithoutTrimmers(
                this.Name,
                sourceSessionData.InstrumentSelection.StrictSides().Any(
                    s => 
                    this.rationaleAvailabilityChecker.GetProgramRationaleName(sourceSessionData.InstrumentSelection.Value(s), default(ProgramId)) ==
                    this.rationaleAvailabilityChecker.GetProgramRationaleName(targetSessionData.InstrumentSelection.Value(s), default(ProgramId))));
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

        private void ReprescribeTargetWithSourceRationale(
            SessionData sourceSessionData,
            StrictSide sourceSide,
            ProgramId sourceProgramId,
            SessionData targetSessionData,
            StrictSide targetSide,
            ProgramId targetProgramId)
        {
            var sourceFittingRationale = this.rationaleAvailabilityChecker.GetProgramRationaleName(
                sourceSessionData.InstrumentSelection.Value(sourceSide),
                sourceProgramId);

            var targetFittingRationale = this.rationaleAvailabilityChecker.GetProgramRationaleName(
                targetSessionData.InstrumentSelection.Value(targetSide),
                targetProgramId);

            // A missing rationale on either program stops the transfer and leaves the target
            // untouched.
            if (sourceFittingRationale == null || targetFittingRationale == null)
            {
                return;
            }

            // Equal names mean there is nothing to change, so represcription is skipped as well.
            if (targetFittingRationale.Equals(sourceFittingRationale))
            {
                return;
            }

            var availableRationales = this.rationaleAvailabilityChecker.GetAvailableInstrumentRationales(targetSessionData.InstrumentSelection.Value(targetSide).InstrumentKey);
            // The source rationale must be among those offered for the target instrument key. A
            // null list is treated as having none available.
            if (availableRationales == null || !availableRationales.Contains(sourceFittingRationale))
            {
                return;
            }

            var programSetup = targetSessionData.InstrumentSelection.Value(targetSide)
                               .Programs.ProgramSetups.FirstOrDefault(ps => ps.ProgramId == targetProgramId);

            // Without a setup for the target program there is nowhere to store the name, so the
            // method returns before represcribing.
            if (programSetup == null)
            {
                return;
            }

            // Set before Represcribe is called, so the target session already holds the new name
            // when the engine runs.
            programSetup.RationaleName = sourceFittingRationale;

            // Represcribes only the target side and the target program's slot, with cause
            // TransferSettingsRationaleChange and a new ReprescriptionOptions instance.
            this.represcribeEngine.Represcribe(
                targetSessionData,
                ReprescriptionCause.TransferSettingsRationaleChange,
                new[] { targetSide },
                new[] { targetProgramId.ToProgramSlot() },
                new ReprescriptionOptions());
        }
    }
}
