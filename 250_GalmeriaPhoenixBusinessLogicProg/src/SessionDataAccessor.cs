/*
 * Keeps the per-side program product registers in a session's hearing-instrument system
 * configuration in step with program edits: prescribing a slot, re-prescribing one side, and
 * deleting, copying, swapping or moving programs. Every edit except UpdateDestination first checks
 * the target slot index against the largest slot count of the selected instruments. It then walks
 * each strict side, rewrites that side's ProgramUnits array and the program info tied to it. The
 * trimmer accessor is updated per side or once at the end, depending on the edit. The SessionData
 * passed in holds all mutable state; the class itself holds only injected collaborators.
 */
namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Syrora.AudiologyService;
    using global::Galmeria.Phoenix;
    using global::Galmeria.Phoenix.ApplicationService.LoggingService;
    using global::Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
    using global::Galmeria.Phoenix.Composition;

    /// <summary>
    /// Registered as a single shared instance, so per-session data lives only in the SessionData
    /// arguments, never in fields.
    /// </summary>
    [Export(typeof(ISessionDataAccessor), IsSingleton = true)]
    internal class SessionDataAccessor : ISessionDataAccessor, ILoggable
    {
        /// <summary>
        /// Lazy, so the prescription engine is only created when Prescribe or UpdateDestination
        /// first reads Value.
        /// </summary>
        private readonly Lazy<IPrescriptionEngine> prescriptionEngine;
        private readonly IConfigurationAccessor configurationAccessor;
        private readonly ITrimmerAccessor trimmerAccessor;
        private readonly IProgramInfoAccessor programInfoAccessor;

        [ImportingConstructor]
#nullable enable
        public SessionDataAccessor(
            Lazy<IPrescriptionEngine> prescriptionEngine,
            IProgramInfoAccessor programInfoAccessor,
            IConfigurationAccessor configurationAccessor,
            ITrimmerAccessor trimmerAccessor,
            [Instance(IsOptional = true)] ILogging<SessionDataAccessor>? logging = null)
        {
            // Optional import; Logging stays null when no logger is supplied.
            this.Logging = logging;
            this.prescriptionEngine = prescriptionEngine;
            this.programInfoAccessor = programInfoAccessor;
            this.configurationAccessor = configurationAccessor;
            this.trimmerAccessor = trimmerAccessor;
        }
#nullable disable

        public ILogging Logging { get; }

        public void Prescribe(SessionData data, ProgramSlot slotToPrescribe)
        {
            // Zero-based index of the slot, used only for the availability check below.
            int programIndex = ProgramManagementToolBox.SlotToIndex(slotToPrescribe);
            if (!this.PossibleToHaveProgram(data, programIndex))
            {
                // Silently does nothing when no selected instrument has this many slots.
                return; // Accessing slot not available on the instrument
            }

            ProgramId programId = slotToPrescribe.ToProgramId();
            Sideable<PrescriptionExternalInfo> externalInfo =
                PrescriptionExternalInfoFactory.CreatePrescriptionExternalInfo(data.HISystemConfiguration.HIProdRegs);

            // Returns a complete prescribed system, but only the unit for programId is taken from
            // it below. Patient data is null when the session has no client data.
            SystemProdRegs prescribedProdRegs = this.prescriptionEngine.Value.PrescribeProdRegs(
                data.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                data.InstrumentSelection,
                data.HcpPreferences,
                AdaptationStep.FirstStep,
                externalInfo);

            // Adding AdaptationManager Mapping and configurations
            prescribedProdRegs = this.trimmerAccessor.TransferAdapationManagerConfiguration(data, prescribedProdRegs);

            // Copy program prod reg to existing pog prod regs
            foreach (StrictSide destination in data.HISystemConfiguration.HIProdRegs.StrictSides())
            {
                // Both sides are read by the same StrictSide, so the prescribed system is expected
                // to cover every side the session has.
                HIProdRegs toRegs = data.HISystemConfiguration.HIProdRegs.Value(destination);
                HIProdRegs fromRegs = prescribedProdRegs.HIProdRegs.Value(destination);

                // A null lookup means this side has no unit for the program yet, so a copy is
                // appended instead of replaced. Copies keep the session from sharing objects with
                // the prescription result.
                if (toRegs[programId] == null)
                {
                    // Create new ProdRegs for this program
                    ProgramProdRegs newProgramReg = fromRegs[programId].Copy();
                    List<ProgramProdRegs> newUnitsList = toRegs.ProgramUnits.ToList();
                    newUnitsList.Add(newProgramReg);
                    toRegs.ProgramUnits = newUnitsList.ToArray();
                }
                else
                {
                    // Copy to existing ProdRegs
                    toRegs[programId] = fromRegs[programId].Copy();
                }

                // copy program info
                this.programInfoAccessor.CopyProgramInfo(toRegs, fromRegs, programId);
                // Must come after the unit is added. SynchronizeProgramId rebuilds ProgramUnits in
                // setup order and throws if a setup has no unit.
                SynchronizeProgramId(data, destination);

                this.trimmerAccessor.UpdateProgramSlotAssignmentGlobal(data, destination);
            }

            // Runs once after all sides are merged, not per side.
            this.trimmerAccessor.ValidateAssignedAutophoneProgram(data);
        }

        /// <summary>
        /// Re-prescribes without external info and replaces the whole ProgramUnits array of one
        /// side; the other side is left as it was. No slot check is made here.
        /// </summary>
        public void UpdateDestination(SessionData data, StrictSide destination)
        {
            SystemProdRegs systemProdRegs = data.HISystemConfiguration;
            SystemProdRegs prescribedSystemProRegs = this.prescriptionEngine.Value.PrescribeProdRegs(
                data.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                data.InstrumentSelection,
                data.HcpPreferences,
                AdaptationStep.FirstStep,
                null);

            // Copy program units over from the prescribed version since they have the new calculated frequency info
            HIProdRegs currentRegs = systemProdRegs.HIProdRegs.Value(destination);
            // The prescribed array reference is assigned as is, so the session now holds the
            // prescription result's units.
            HIProdRegs prescribedRegs = prescribedSystemProRegs.HIProdRegs.Value(destination);
            currentRegs.ProgramUnits = prescribedRegs.ProgramUnits;

            // Copy relevant program info values over
            this.programInfoAccessor.CopyProgramInfo(currentRegs, prescribedRegs);
        }

        /// <summary>
        /// Removes the deleted program's unit on each side and shifts the program info of standard
        /// programs above it down to fill the gap.
        /// </summary>
        public void DeleteAdjust(SessionData data, ProgramSlot removedSlot)
        {
            if (!this.PossibleToHaveProgram(data, ProgramManagementToolBox.SlotToIndex(removedSlot)))
            {
                return; // Accessing slot not available on the instrument
            }

            // Compared against each unit's ProgramId below; ordering comparisons rely on ProgramId
            // being ordered by slot.
            ProgramId removedProgramId = removedSlot.ToProgramId();
            foreach (StrictSide side in data.HISystemConfiguration.HIProdRegs.StrictSides())
            {
                HIProdRegs hiProdRegs = data.HISystemConfiguration.HIProdRegs.Value(side);

                // Remove
                List<ProgramProdRegs> programUnits = hiProdRegs.ProgramUnits.ToList();
                // Remove(Find) drops only the first unit with this id; when none exists the list
                // is unchanged.
                if (programUnits.Any(x => x.ProgramId == removedProgramId))
                {
                    programUnits.Remove(programUnits.Find(e => e.ProgramId == removedProgramId));
                }

                // Adjust program info of standard programs
                foreach (ProgramProdRegs programUnit in programUnits)
                {
                    if (programUnit.ProgramId.IsStandardProgram())
                    {
                        // Standard units at or below the removed id only reset the removed id's
                        // info.
                        ProgramId programInfoToDelete = removedProgramId;

                        // Adjust, programUnits still hold the old location info.
                        if (programUnit.ProgramId > removedProgramId)
                        {
                            // Units above the removed id move down one standard slot. Example:
                            // removing P2 from P0, P1, P3 takes P3's info across to the previous
                            // standard id, renumbers the unit to it, then resets the info held
                            // under P3.
                            programInfoToDelete = programUnit.ProgramId;
                            ProgramId sourceProgramForProgramInfo = ProgramManagementToolBox.GetPreviousStandardProgram(
                                programUnit.ProgramId);
                            this.programInfoAccessor.CopyProgramInfo(hiProdRegs, sourceProgramForProgramInfo, programUnit.ProgramId);
                            programUnit.ProgramId = sourceProgramForProgramInfo;
                        }

                        // Renumbering happens on the live unit objects before the list is written
                        // back.
                        this.programInfoAccessor.ResetProgramInfoForProgram(hiProdRegs, programInfoToDelete);
                    }
                }

                // Reassign ProdRegs
                hiProdRegs.ProgramUnits = programUnits.ToArray();

                // If the instrument's program setups still list the removed program, its unit is
                // now missing and this throws ArgumentException. The setups must already reflect
                // the deletion.
                this.SynchronizeProgramId(data, side);

                this.trimmerAccessor.UpdateProgramSlotAssignmentGlobal(data, side);
            }

            // Locators are regenerated once, after every side's units have their final ids.
            data.HISystemConfiguration.GenerateLocators();

            this.trimmerAccessor.ValidateAssignedAutophoneProgram(data);
        }

        /// <summary>
        /// True when at least one connection state is Online; false for a null session or an empty
        /// state list.
        /// </summary>
        public bool HasConnection(MediumConnectionSession mediumConnection)
        {
            if (mediumConnection == null)
            {
                return false;
            }

            return mediumConnection.ConnectionState.Any(x => x.ConnectionStatus == InstrumentConnectionStatus.Online);
        }

        public void CopyAdjust(SessionData data, ProgramSlot source, ProgramSlot destination)
        {
            // Only the destination slot is checked; the source is assumed to exist on each side.
            int decoratedIndex = ProgramManagementToolBox.SlotToIndex(destination);

            if (!this.PossibleToHaveProgram(data, decoratedIndex))
            {
                return; // Accessing slot not available on the instrument
            }

            ProgramId from = source.ToProgramId();
            ProgramId to = destination.ToProgramId();
            foreach (StrictSide side in data.HISystemConfiguration.HIProdRegs.StrictSides())
            {
                HIProdRegs currentHiSideProdRegs = data.HISystemConfiguration.HIProdRegs.Value(side);
                // The copy is retagged with the destination id so it does not collide with the
                // source unit.
                ProgramProdRegs copyProgram = data.HISystemConfiguration.HIProdRegs.Value(side)[from].Copy();
                copyProgram.ProgramId = to;

                // Same append-or-replace rule as Prescribe: append when the side has no unit for
                // the destination.
                if (currentHiSideProdRegs[to] == null)
                {
                    // This was a new program to add, so we need to add a new program product reg.
                    List<ProgramProdRegs> loadedProductRegsList = currentHiSideProdRegs.ProgramUnits.ToList();
                    loadedProductRegsList.Add(copyProgram);
                    currentHiSideProdRegs.ProgramUnits = loadedProductRegsList.ToArray();
                }
                else
                {
                    currentHiSideProdRegs[to] = copyProgram.Copy();
                }

                // Program info follows the unit so the destination carries the source's info too.
                this.programInfoAccessor.CopyProgramInfo(currentHiSideProdRegs, to, from);

                this.SynchronizeProgramId(data, side);

                this.trimmerAccessor.UpdateProgramSlotAssignmentGlobal(data, side);
            }

            data.HISystemConfiguration?.GenerateLocators();

            this.trimmerAccessor.ValidateAssignedAutophoneProgram(data);
        }

        public void SwapAdjust(SessionData data, ProgramSlot source, ProgramSlot destination)
        {
            // Only the destination slot is checked; both units are dereferenced below, so each
            // side must already hold both programs.
            int decoratedIndex = ProgramManagementToolBox.SlotToIndex(destination);
            if (!this.PossibleToHaveProgram(data, decoratedIndex))
            {
                return; // Accessing slot not available on the instrument
            }

            ProgramId from = source.ToProgramId();
            ProgramId to = destination.ToProgramId();
            foreach (StrictSide side in data.HISystemConfiguration.HIProdRegs.StrictSides())
            {
                HIProdRegs currentHiSideProdRegs = data.HISystemConfiguration.HIProdRegs.Value(side);
                // Both references are taken before any id changes; after the first retag, a lookup
                // by id would find the wrong unit.
                ProgramProdRegs fromProgProdRegs = currentHiSideProdRegs[from];
                ProgramProdRegs toProgProdRegs = currentHiSideProdRegs[to];

                fromProgProdRegs.ProgramId = to;
                toProgProdRegs.ProgramId = from;

                // Array positions are untouched here; SynchronizeProgramId then reorders units to
                // match the setups.
                this.programInfoAccessor.SwapProgramInfo(currentHiSideProdRegs, from, to);

                this.SynchronizeProgramId(data, side);
            }

            data.HISystemConfiguration?.GenerateLocators();
            // Unlike the other edits, the per-side slot assignment update is not called here.
            this.trimmerAccessor.ValidateAssignedAutophoneProgram(data);
        }

        public void MoveAdjust(SessionData data, ProgramSlot source, ProgramSlot destination)
        {
            // Moves by array position rather than by id; ids are rewritten afterwards.
            int destinationProgIndex = ProgramManagementToolBox.SlotToIndex(destination);
            if (!this.PossibleToHaveProgram(data, destinationProgIndex))
            {
                return; // Accessing slot not available on the instrument
            }

            int sourceProgIndex = ProgramManagementToolBox.SlotToIndex(source);
            foreach (StrictSide side in data.HISystemConfiguration.HIProdRegs.StrictSides())
            {
                HIProdRegs currentHiSideProdRegs = data.HISystemConfiguration.HIProdRegs.Value(side);
                // Only the first count units, the user programs, are renumbered later.
                int count = ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection.Value(side).Programs.ProgramSetups);

                List<ProgramProdRegs> productRegsList = currentHiSideProdRegs.ProgramUnits.ToList();
                if (sourceProgIndex > destinationProgIndex)
                {
                    // Moving up, e.g. source 3 to destination 1: insert at 1 shifts the original
                    // to index 4, which is then removed.
                    productRegsList.Insert(destinationProgIndex, productRegsList[sourceProgIndex]);
                    productRegsList.RemoveAt(sourceProgIndex + 1);
                }
                else
                {
                    // Moving down, e.g. source 1 to destination 3: insert at 4, then remove index
                    // 1, leaving the unit at index 3.
                    productRegsList.Insert(destinationProgIndex + 1, productRegsList[sourceProgIndex]);
                    productRegsList.RemoveAt(sourceProgIndex);
                }

                currentHiSideProdRegs.ProgramUnits = productRegsList.ToArray();

                // Captured before renumbering, so these are the old ids in their new order, which
                // RearrangeProgramInfo needs to move info to match.
                ProgramId[] originalOrderedProgramIds =
                    currentHiSideProdRegs.ProgramUnits.Select(x => x.ProgramId).ToArray();

                this.programInfoAccessor.RearrangeProgramInfo(currentHiSideProdRegs, originalOrderedProgramIds);

                // Adjust program ids from new actual order
                for (int i = 0; i < count; i++)
                {
                    // Example: units now ordered P0, P2, P1 become P0, P1, P2. Units past count
                    // keep their ids.
                    currentHiSideProdRegs.ProgramUnits[i].ProgramId = (ProgramId)i;
                }
            }

            data.HISystemConfiguration?.GenerateLocators();

            this.trimmerAccessor.ValidateAssignedAutophoneProgram(data);
        }

        private bool PossibleToHaveProgram(SessionData data, int programIndex)
        {
            // Largest slot count over all selected instruments, so a slot existing on only one
            // side still passes. Example: counts 4 and 6 allow indices 0 to 5.
            int maxSlotIndex = data.InstrumentSelection.AsEnumerable()
                .Max(i => this.configurationAccessor.GetSlotCount(i.InstrumentKey));
            return (programIndex + 1) <= maxSlotIndex;
        }

        /// <summary>
        /// Synchronize prod regs with program setups
        /// </summary>
        private void SynchronizeProgramId(SessionData data, StrictSide side)
        {
            // Rebuilds ProgramUnits in the order of this side's program setups. Units with no
            // setup are dropped. A setup without a unit throws ArgumentException naming the
            // program and side, leaving ProgramUnits unchanged.
            ProgramConfiguration programConfig = data.InstrumentSelection.Value(side).Programs;
            HIProdRegs currentSideProdRegs = data.HISystemConfiguration.HIProdRegs.Value(side);
            List<ProgramProdRegs> programProdRegList = new();
            foreach (ProgramSetup programSetup in programConfig.ProgramSetups)
            {
                if (currentSideProdRegs[programSetup.ProgramId] == null)
                {
                    throw new ArgumentException($"missing data for {programSetup.ProgramId} on {side}");
                }

                programProdRegList.Add(currentSideProdRegs[programSetup.ProgramId]);
            }

            currentSideProdRegs.ProgramUnits = programProdRegList.ToArray();
        }
    }
}
