using System;
using System.Collections.Generic;
using System.Linq;
// using Galmeria.Phoenix.BusinessLogic.SettingsValidationEngineInterface;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    [Export(typeof(IProgramManagement), IsSingleton = true)]
    class ProgramManagement : IProgramManagement
    {
        private readonly IConfigurationAccessor configurationAccessor;
        private readonly ISessionInterpreter sessionInterpreter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramManagement"/> class.
        /// </summary>
        /// <param name="configurationAccessor">The configuration accessor.</param>
        /// <param name="sessionInterpreter">The session intepreter.</param>
        [ImportingConstructor]
        public ProgramManagement(
            IConfigurationAccessor configurationAccessor,
            ISessionInterpreter sessionInterpreter)
        {
            this.configurationAccessor = configurationAccessor;
            this.sessionInterpreter = sessionInterpreter;
        }

        /// <summary>
        /// Determines whether a new user program section can be added.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if a new user program section can be added;
        /// 	<c>false</c> if the maximum number of sections is reached or if there is no instrument selection.
        /// </returns>
        public bool CanAdd(StrictSide side, SessionData data)
        {
            if (data?.InstrumentSelection == null)
            {
                return false;
            }

            var maxNumberOfSlots = GetMaxNumberOfSlots(side, data);
            var numberOfProgramSlots = ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection[side].Programs.ProgramSetups);
            return maxNumberOfSlots > numberOfProgramSlots;
        }

        /// <summary>
        /// Gets the max number of user programs that can be currently added to the specified instrument.
        /// </summary>
        /// <returns>
        /// The maximum number of programs for the specified side in the data.
        /// Returns 0 if there is no instrument selection.
        /// </returns>
        public int GetMaxNumberOfSlots(StrictSide side, SessionData data)
        {
            if (data?.InstrumentSelection == null)
            {
                return 0;
            }

            var maxNumberOfSlots = configurationAccessor.GetSlotCount(data.InstrumentSelection[side].InstrumentKey);
            var isBinaural = sessionInterpreter.ProgramChangePossibleBinaurally(data, side);

            // An instrument whose program changes cannot be made binaurally is limited to one
            // slot. For example, a slot count of 4 becomes 1, while a slot count of 1 or 0 is
            // returned unchanged.
            return maxNumberOfSlots > 1 && !isBinaural ? 1 : maxNumberOfSlots;
        }

        /// <summary>
        /// Determines whether a user program section can be copied from the source slot to the destination slot.
        /// </summary>
        /// <param name="source">The source slot.</param>
        /// <param name="destination">The destination slot.</param>
        /// <param name="data">The patient data.</param>
        /// <returns>
        /// 	<c>true</c> if a user program section can be added;
        /// 	<c>false</c> if the maximum number of sections is reached,
        /// or when the provided arguments are out of range.
        /// </returns>
        public bool CanCopy(ProgramSlot source, ProgramSlot destination, SessionData data)
        {
            if (!ProgramManagementToolBox.AreSlotsValid(source, destination))
            {
                return false;
            }

            var numberOfUserPrograms = sessionInterpreter.CountUserPrograms(data);
            var destinationNumber = ProgramManagementToolBox.SlotToProgramNumber(destination);

            // A destination beyond the current number of user programs means the copy adds a new
            // program. It is then allowed if at least one side still has room. Otherwise the copy
            // replaces a program, and every side that received a configuration must accept it at
            // the destination.
            if (numberOfUserPrograms < destinationNumber)
            {
                return data.InstrumentSelection.StrictSides().Any(side => CanAdd(side, data));
            }

            var newSlotConfigs = sessionInterpreter.PrepareConfigurationToCopy(data, source, destination);

            foreach (var side in newSlotConfigs.StrictSides())
            {
                var slotConfiguration = newSlotConfigs[side];
                if (!CanEdit(slotConfiguration, side, destination, data))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether a user program section can be copied from the source program assigment to the destination program assigment.
        /// </summary>
        /// <param name="source">The source slot.</param>
        /// <param name="destination">The destination slot.</param>
        /// <param name="data">The patient data.</param>
        /// <returns>
        /// 	<c>true</c> if a user program section can be copied;
        /// 	<c>false</c> if the maximum number of sections is reached,
        /// or when the provided arguments are out of range.
        /// </returns>
        public bool CanCopyProgramsAssignment(StrictSide source, StrictSide destination, SessionData data)
        {
            var numberOfUserPrograms = ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection[source].Programs.ProgramSetups);
            var maxNumberOfSlots = configurationAccessor.GetSlotCount(data.InstrumentSelection[destination].InstrumentKey);

            return maxNumberOfSlots >= numberOfUserPrograms;
        }


        /// <summary>
        /// Determines whether an existing user program section can be edited.
        /// </summary>
        /// <param name="newSlotConfiguration">The new value for the program on the specified side for the specified slot Id</param>
        /// <param name="side">The side for with the edition has to be performed</param>
        /// <param name="slotId">The index of the slot to edit.</param>
        /// <param name="data">The patient data.</param>
        /// <returns>
        /// 	<c>true</c> if an existing user program section can be edited;
        /// 	<c>false</c> if the specified slot Id does not exist,
        /// or if the instrument supports only 1 user program and the specified slot is not the general one,
        /// or if the program value is not a possible option for this slot number.
        /// </returns>
        public bool CanEdit(SlotConfiguration newSlotConfiguration, StrictSide side, ProgramSlot slotId, SessionData data)
        {
            if (data == null || data.InstrumentSelection == null || newSlotConfiguration == null)
            {
                return false;
            }

            var numberOfUserPrograms = ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection[side].Programs.ProgramSetups);
            if (ProgramManagementToolBox.SlotToProgramNumber(slotId) > numberOfUserPrograms)
            {
                return false;
            }

            // When only one slot is allowed, only the general purpose slot can be edited.
            if (slotId != ProgramSlot.GeneralPurpose && GetMaxNumberOfSlots(side, data) == 1)
            {
                return false;
            }

            var allPossibleSlots = GetPossibleConfigurationSlots(side, newSlotConfiguration, data);
            var currentConfiguration = ProgramManagementToolBox.ProgramSlotToConfigurationString(slotId);

            return allPossibleSlots.Contains(currentConfiguration);
        }

        /// <summary>
        /// Determines whether an existing user program section can be deleted.
        /// </summary>
        /// <param name="slotId">The index of the slot to delete.</param>
        /// <param name="data">The patient data.</param>
        /// <returns>
        /// 	<c>true</c> if an existing user program section can be deleted;
        /// 	<c>false</c> if the specified slot Id does not exist, if it is the only user program,
        /// or if the general purpose slot is deleted and the following program is not a general one.
        /// </returns>
        public bool CanDelete(ProgramSlot slotId, SessionData data)
        {
            var numberOfUserPrograms = sessionInterpreter.CountUserPrograms(data);

            // The last remaining user program can never be deleted.
            if (ProgramManagementToolBox.SlotToProgramNumber(slotId) > numberOfUserPrograms || numberOfUserPrograms == 1)
            {
                return false;
            }

            // Deleting the general purpose slot moves Slot1 into the general position, so Slot1
            // must hold a general template on every side.
            if (slotId == ProgramSlot.GeneralPurpose && numberOfUserPrograms >= 2)
            {
                foreach (var side in data.InstrumentSelection.StrictSides())
                {
                    if (!ProgramManagementToolBox.IsProgramTemplateGeneral(data.InstrumentSelection[side].Programs[ProgramSlot.Slot1.ToProgramId()].ProgramTemplate))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether two user program sections can be swapped.
        /// </summary>
        /// <param name="source">The index of the slot to Swap.</param>
        /// <param name="destination">The index of the slot where swap has to be done.</param>
        /// <param name="data">The patient data.</param>
        /// <returns>
        ///		<c>true</c> if the slot id are valid index and both programs can be placed in each other's slot.
        ///     <c>false</c> if otherwise 
        /// </returns>
        public bool CanSwap(ProgramSlot source, ProgramSlot destination, SessionData data)
        {
            var numberOfUserPrograms = sessionInterpreter.CountUserPrograms(data);
            var areSlotsValid = ProgramManagementToolBox.AreSlotsValid(source, destination);

            return ProgramManagementToolBox.IsSlotInRange(source, numberOfUserPrograms)
                   && ProgramManagementToolBox.IsSlotInRange(destination, numberOfUserPrograms)
                   && areSlotsValid && DestinationIsSubsetOfSource(source, destination, data);
        }

        /// <summary>
        /// Determines whether two user program sections can be moved.
        /// </summary>
        /// <param name="source">The index of the slot to Move.</param>
        /// <param name="destination">The index of the slot where swap has to be done.</param>
        /// <param name="data">The patient data.</param>
        /// <returns>
        ///		<c>true</c> if neither of the slots is 'General purpose', or if the program that ends up in the 'General purpose' slot has a general program template on all sides.
        ///     <c>false</c> if otherwise 
        /// </returns>
        public bool CanMove(ProgramSlot source, ProgramSlot destination, SessionData data)
        {
            if (destination == ProgramSlot.GeneralPurpose || source == ProgramSlot.GeneralPurpose)
            {
                // When the source is moved into general purpose, the source program takes that
                // slot. When general purpose is moved away, the program in Slot1 shifts into it.
                var clientPrograms = destination == ProgramSlot.GeneralPurpose ? source : ProgramSlot.Slot1;
                foreach (var side in data.InstrumentSelection.StrictSides())
                {
                    var isProgramTemplateGeneral = ProgramManagementToolBox.IsProgramTemplateGeneral(data.InstrumentSelection[side].Programs[clientPrograms.ToProgramId()].ProgramTemplate);
                    if (!isProgramTemplateGeneral)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Swaps the two user program sections.
        /// </summary>
        /// <param name="source">The index of the first section.</param>
        /// <param name="destination">The index of the second section.</param>
        /// <param name="data">The patient data.</param>
        public void Swap(ProgramSlot source, ProgramSlot destination, SessionData data)
        {
            var destinationNumber = ProgramManagementToolBox.SlotToProgramNumber(destination);
            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                // A side with fewer programs than the destination number is skipped, so a swap
                // only changes the sides that hold both slots.
                if (destinationNumber <= ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection[side].Programs.ProgramSetups))
                {
                    var sourceProgram = ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, source);
                    var destinationProgram = ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, destination);

                    // Each program is copied before it is written back. This keeps the second
                    // SetUserProgram call from reading a setup already changed by the first.
                    var copySourceProgram = sourceProgram.Copy();
                    var copyDestinationProgram = destinationProgram.Copy();

                    data.InstrumentSelection[side].Programs.ProgramSetups = ProgramManagementToolBox.SetUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, destination, copySourceProgram);
                    data.InstrumentSelection[side].Programs.ProgramSetups = ProgramManagementToolBox.SetUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, source, copyDestinationProgram);

                    // Ids follow the position in the list, with index 0 as General and 1 to 3 as
                    // Program1 to Program3. They are renumbered after every change to the order.
                    // ToProgramId throws for more than four user programs.
                    for (var i = 0; i < ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection[side].Programs.ProgramSetups); i++)
                    {
                        ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, i).ProgramId = ToProgramId(i);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the user program to the new section.
        /// </summary>
        /// <param name="source">The index of the user program.</param>
        /// <param name="destination">The destination of the user program.</param>
        /// <param name="data">The patient data.</param>
        public void Move(ProgramSlot source, ProgramSlot destination, SessionData data)
        {
            var destinationNumber = ProgramManagementToolBox.SlotToProgramNumber(destination);
            var destinationIndex = ProgramManagementToolBox.SlotToIndex(destination);
            var sourceIndex = ProgramManagementToolBox.SlotToIndex(source);

            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                var instrumentSelection = data.InstrumentSelection[side];
                if (destinationNumber <= ProgramManagementToolBox.CountUserPrograms(instrumentSelection.Programs.ProgramSetups))
                {
                    var copySourceProgramS = instrumentSelection.Programs.ProgramSetups.ToList();
                    // Moving left inserts first, which shifts the source one place to the right,
                    // so it is removed at sourceIndex + 1. Moving right inserts after the
                    // destination, so the source index does not change. For example, moving from 0
                    // to 2 in [A,B,C] inserts at 3 to give [A,B,C,A], then removes index 0 to give
                    // [B,C,A].
                    if (sourceIndex > destinationIndex)
                    {
                        //If the move is to the left
                        copySourceProgramS.Insert(destinationIndex, copySourceProgramS[sourceIndex]);
                        copySourceProgramS.RemoveAt(sourceIndex + 1);
                    }
                    else
                    {
                        //If the move is to the right
                        copySourceProgramS.Insert(destinationIndex + 1, copySourceProgramS[sourceIndex]);
                        copySourceProgramS.RemoveAt(sourceIndex);
                    }

                    instrumentSelection.Programs.ProgramSetups = copySourceProgramS.ToArray();

                    for (var i = 0; i < ProgramManagementToolBox.CountUserPrograms(instrumentSelection.Programs.ProgramSetups); i++)
                    {
                        ProgramManagementToolBox.GetUserProgram(instrumentSelection.Programs.ProgramSetups, i).ProgramId = ToProgramId(i);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the user program to the new section.
        /// </summary>
        /// <param name="source">The index of the user program.</param>
        /// <param name="destination">The destination of the user program.</param>
        /// <param name="data">The patient data.</param>
        public void Copy(ProgramSlot source, ProgramSlot destination, SessionData data)
        {
            var destinationNumber = ProgramManagementToolBox.SlotToProgramNumber(destination);
            var firstSide = data.InstrumentSelection.StrictSides().First();
            // Text fields are taken from the first side only. Add or Edit may reset them, so they
            // are written back to every side below.
            var programToCopy = ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection[firstSide].Programs.ProgramSetups, source);
            var comment = programToCopy.ProgramComment;
            var additionalExplanationForClient = programToCopy.ProgramAdditionalExplanationForClient;
            var setupName = programToCopy.ProgramLabel;
            var oldIsProgramLabelDefault = programToCopy.IsProgramLabelDefault;

            var numberOfPreviousPrograms = sessionInterpreter.CountUserPrograms(data);
            var newConfiguration = sessionInterpreter.PrepareConfigurationToCopy(data, source, destination);

            if (numberOfPreviousPrograms < destinationNumber)
            {
                // Sides that cannot take another program lose their configuration before the add.
                // Shadow configurations are kept.
                RemoveConfigurationIfNecessary(newConfiguration, data, (sideConfig, side, _, sessionData) => CanAdd(side, sessionData));
                Add(newConfiguration, data);
            }
            else
            {
                Edit(newConfiguration, destination, data);
            }

            //Restore comment and explanation fields anyway
            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                var instrumentSelection = data.InstrumentSelection[side];
                // Sides where the destination slot was not created are skipped.
                if (destinationNumber > ProgramManagementToolBox.CountUserPrograms(instrumentSelection.Programs.ProgramSetups))
                {
                    continue;
                }

                var copyProgram = ProgramManagementToolBox.GetUserProgram(instrumentSelection.Programs.ProgramSetups, destination);
                copyProgram.ProgramComment = comment;
                copyProgram.ProgramAdditionalExplanationForClient = additionalExplanationForClient;
                copyProgram.ProgramLabel = setupName;
                copyProgram.IsProgramLabelDefault = oldIsProgramLabelDefault;
            }
        }

        public void CopyProgramSetups(StrictSide source, StrictSide destination, SessionData data)
        {
            var sourceUserPrograms = data.InstrumentSelection[source].Programs.ProgramSetups.ToList();            
            // Both filters run against the same available configurations. The first keeps the
            // entries usable on the destination side and the second keeps those usable on the
            // source side, so each lookup below checks one side's inventory.
            var availableConfigurations = sessionInterpreter.GetAvailableConfigurations(data);
            var availableShadowablePrograms = availableConfigurations.Where(p => p.PossibleSides.Contains(destination));            
            var availableDestinationConfigurations = availableConfigurations.Where(p => p.PossibleSides.Contains(source));

            var newUserProgramSlots = new Stack<ProgramSetup>();
            // Walks the source programs from last to first and pushes each copy onto a stack.
            // Popping the stack then returns the copies in the original slot order. Going
            // backwards also lets sourceUserPrograms.Remove drop the current entry without
            // shifting any index not yet visited.
            for (var i = sourceUserPrograms.Count - 1; i >= 0; i--)
            {
                var sourceProgram = sourceUserPrograms[i];

                if (sourceProgram == null)
                {
                    continue;
                }

                var newProgramSetup = sourceProgram.Copy();
                var programConfigFromDestinationInventory = availableShadowablePrograms.SingleOrDefault(p => p.ProgramValue.Name.Equals(newProgramSetup.ProgramTemplate));
                var programConfigFromSourceInventory = availableDestinationConfigurations.SingleOrDefault(p => p.ProgramValue.Name.Equals(sourceProgram.ProgramTemplate));
                // A template the source side can use but the destination cannot is either turned
                // into a shadow calculated program on the destination or removed from both sides.
                // The IsShadowAble flag of the source configuration decides which.
                if (programConfigFromDestinationInventory == null && programConfigFromSourceInventory != null)
                {
                    if (programConfigFromSourceInventory.IsShadowAble) //Program exists on source and is a shadow available
                    {
                        newProgramSetup.ProgramTemplate = "PTM.Template.ShadowCalculated";
                    }
                    else
                    {
                        //Program does not exists on destination and it is not shadowable so remove it from source
                        sourceUserPrograms.Remove(sourceProgram);
                        newProgramSetup = null;
                        // The production registers of the removed source program are cleared here
                        // as well. Without this, the program units for that program id would stay
                        // behind on the source side.
                        ProgramManagementToolBox.RemoveUserProgramProgramProdRegs(data.HISystemConfiguration.HIProdRegs[source], sourceProgram.ProgramId);
                    }
                }

                // This test reads sourceProgram.ProgramTemplate, not the template of the copy, so
                // it acts on programs that were shadow calculated on the source. It does not act
                // on the ones converted just above.
                if (sourceProgram.ProgramTemplate == "PTM.Template.ShadowCalculated")
                {
                    if (availableShadowablePrograms.Any(p => p.ProgramValue.Name.Equals("PTM.Template.PhoneMic")))
                    {
                        //If destination can support Phone mic, keep new slot and set it to PhoneMic
                        //Remove any potential existing ProgramLabel and keep predefined name
                        newProgramSetup.ProgramTemplate = "PTM.Template.PhoneMic";
                        // Both labels are cleared so that the predefined phone microphone name is
                        // shown instead of a label carried over from the shadow program.
                        newProgramSetup.ProgramLabel = null;
                        sourceProgram.ProgramLabel = null;
                    }
                    else
                    {
                        //If destination does not support Phone mic remove the slot from source
                        sourceUserPrograms.Remove(sourceProgram);
                        newProgramSetup = null;
                        ProgramManagementToolBox.RemoveUserProgramProgramProdRegs(data.HISystemConfiguration.HIProdRegs[source], sourceProgram.ProgramId);
                    }
                }

                if (newProgramSetup != null)
                {                    
                    // When a program change cannot be made binaurally on the destination, Program1
                    // to Program3 on the destination become shadow calculated. The General program
                    // keeps its template.
                    if (new[] { ProgramId.Program1, ProgramId.Program2, ProgramId.Program3 }.Contains(newProgramSetup.ProgramId) && !sessionInterpreter.ProgramChangePossibleBinaurally(data, destination))
                    {
                        //Program Id 1,2 and 3 are allowed to be different on left and right instruments, therefore a none binaural setup will set the destination program to the shadow calculated program
                        newProgramSetup.ProgramTemplate = "PTM.Template.ShadowCalculated";
                    }

                    newUserProgramSlots.Push(newProgramSetup);
                }
            }

            var destinationUserPrograms = newUserProgramSlots.ToList(); //program slots are popped out in reverse order so its fixed
            // Removals may leave gaps in either list, so the program ids are renumbered on both
            // sides before the arrays are written back.
            sourceUserPrograms = ProgramManagementToolBox.AdjustUserProgramIds(sourceUserPrograms);
            destinationUserPrograms = ProgramManagementToolBox.AdjustUserProgramIds(destinationUserPrograms);
            data.InstrumentSelection[destination].Programs.ProgramSetups = destinationUserPrograms.ToArray();
            data.InstrumentSelection[source].Programs.ProgramSetups = sourceUserPrograms.ToArray();
        }

        public void CopyProgramUnits(StrictSide source, StrictSide destination, SessionData data)
        {
            var unitsToCopy = data.HISystemConfiguration.HIProdRegs[source].ProgramUnits;
            var sourceProgramSetups = data.InstrumentSelection[source].Programs.ProgramSetups;
            var destinationProgramSetups = data.InstrumentSelection[destination].Programs.ProgramSetups;

            var numberOfUnits = unitsToCopy.Length;
            var newUnits                      = new ProgramProdRegs[numberOfUnits];

            var leftIsMic                               = data.InstrumentSelection.Left.InstrumentKey.Microphone();
            var rightIsMic                      = data.InstrumentSelection.Right.InstrumentKey.Microphone();
            var microphoneTypeHasChanged = leftIsMic != rightIsMic;

            for (var i = 0; i < numberOfUnits; i++)
            {
                var originalProgramProdRegs = unitsToCopy[i];
                if (originalProgramProdRegs == null)
                {
                    continue;
                }

                // This loop indexes both setup arrays with the unit index, so it relies on each
                // side having at least as many program setups as the source has program units.
                if (sourceProgramSetups[i].ProgramTemplate == "PTM.Template.ShadowCalculated" ||
                    destinationProgramSetups[i].ProgramTemplate == "PTM.Template.ShadowCalculated")
                {
                    //If the source or the destination program is to be configured with 'No Program Assignment',
                    //use the PTMs of the "shadow" program.
                    newUnits[i] = data.HISystemConfiguration.HIProdRegs[destination].ProgramUnits[i];
                }
                else
                {
                    newUnits[i] = originalProgramProdRegs.Copy();

                    // The beam former pattern depends on the microphone type. When the two
                    // instruments differ in microphone type, the copied unit takes the pattern
                    // value from the destination's own NoiseSuppression unit.
                    if (microphoneTypeHasChanged)
                    {
                        var newNoiseSuppressionUnit = data.HISystemConfiguration.HIProdRegs[destination].ProgramUnits[i].ProgramUnits.SingleOrDefault(unit => unit.Name == "NoiseSuppression");
                        if (newNoiseSuppressionUnit != null)
                        {
                            var improvedBeamformingEnabled = newUnits[i].ProgramUnits.SingleOrDefault(unit => unit.Name == "NoiseSuppression");
                            if (improvedBeamformingEnabled != null)
                            {
                                // Update BeamFormerPattern to value from destination ProgramUnit
                                improvedBeamformingEnabled.StringValue.SingleOrDefault(p => p.Name == "BeamFormerPattern").Value = newNoiseSuppressionUnit.StringValue.SingleOrDefault(p => p.Name == "BeamFormerPattern").Value;
                            }
                        }
                    }
                }
            }

            // The whole unit array is replaced. Indices whose source unit is null are left null in
            // the new array.
            data.HISystemConfiguration.HIProdRegs[destination].ProgramUnits = newUnits;
        }

        /// <summary>
        /// Removes the user program from the slotId.
        /// </summary>
        /// <param name="slotId">The index of the user program to delete.</param>
        /// <param name="data">The patient data.</param>
        public void Delete(ProgramSlot slotId, SessionData data)
        {
            var slotIndex = ProgramManagementToolBox.SlotToProgramNumber(slotId);
            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                var numberOfUserProgram = ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection[side].Programs.ProgramSetups);
                if (slotIndex <= numberOfUserProgram)
                {
                    data.InstrumentSelection[side].Programs.ProgramSetups = ProgramManagementToolBox.RemoveUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, slotId);

                    for (var i = 0; i < ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection[side].Programs.ProgramSetups); i++)
                    {
                        ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, i).ProgramId = ToProgramId(i);
                    }
                }
            }
        }

        /// <summary>
        /// Edits the existing user programs by the new configuration.
        /// </summary>
        /// <param name="newConfiguration">The new configuration.</param>
        /// <param name="slotToEdit">The index of the user program slot to edit.</param>
        /// <param name="data">The patient data.</param>
        public void Edit(Sideable<SlotConfiguration> newConfiguration, ProgramSlot slotToEdit, SessionData data)
        {
            // Comment, label and default flag are read from the first side that has a new
            // configuration. AdjustComments uses them later.
            var side = data.InstrumentSelection.StrictSides().First(item => newConfiguration.StrictSides().Contains(item));
            var editedSlotIndex = ProgramManagementToolBox.SlotToIndex(slotToEdit);
            var program = ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, slotToEdit);
            var originalComment = program.ProgramComment;
            var originalName = program.ProgramLabel;
            var originalIsDefault = program.IsProgramLabelDefault;

            var oldProgramTemplates = new Sideable<string>();

            foreach (var itemSide in data.InstrumentSelection.StrictSides())
            {
                // The old templates are recorded before any change. AdjustComments uses them to
                // decide whether the text fields still apply.
                if (editedSlotIndex < ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection[itemSide].Programs.ProgramSetups))
                {
                    oldProgramTemplates.Assign(itemSide, ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection[itemSide].Programs.ProgramSetups, slotToEdit).ProgramTemplate);
                }
            }

            if (newConfiguration.HasBoth())
            {
                foreach (var itemSide in data.InstrumentSelection.StrictSides())
                {
                    var currentSelection = data.InstrumentSelection[itemSide];
                    if (MaxSlotExceeded(currentSelection, slotToEdit))
                    {
                        continue;
                    }

                    var rationalName = currentSelection.Programs.ProgramSetups.First().RationaleName;
                    var newProgramSetup = GetProgramSetup(newConfiguration[itemSide], rationalName);

                    ChangeSelection(currentSelection, newProgramSetup, slotToEdit);
                }
            }
            else
            {
                var selectedSide = newConfiguration.StrictSides().Single();
                if (data.InstrumentSelection.HasSide(selectedSide))
                {
                    var selection = data.InstrumentSelection[selectedSide];
                    if (MaxSlotExceeded(selection, slotToEdit))
                    {
                        return;
                    }

                    var rationaleName = selection.Programs.ProgramSetups.First().RationaleName;
                    var newProgramSetup = GetProgramSetup(newConfiguration[selectedSide], rationaleName);

                    ChangeSelection(selection, newProgramSetup, slotToEdit);
                    var otherSide = selectedSide.Flip();
                    if (data.InstrumentSelection.HasSide(otherSide))
                    {
                        var otherSel = data.InstrumentSelection[otherSide];

                        // The other side receives the same template when the slot is general
                        // purpose. For other slots it also needs a free slot, a template that is
                        // not shadowable and a possible binaural change. In every other case the
                        // other side gets a shadow calculated program, so both instruments always
                        // stay at the same slot.
                        if (slotToEdit == ProgramSlot.GeneralPurpose
                            || !MaxSlotExceeded(otherSel, slotToEdit) 
                            && !ProgramManagerConstants.ShadowablePrograms.Contains(newProgramSetup.ProgramTemplate) 
                            && sessionInterpreter.ProgramChangePossibleBinaurally(data, otherSide))
                        {
                            var newOtherSide = GetProgramSetup(newConfiguration[selectedSide], rationaleName);
                            ChangeSelection(otherSel, newOtherSide, slotToEdit);
                        }
                        else
                        {
                            var newSlotConfiguration = new ProgramSetup { ProgramTemplate = "PTM.Template.ShadowCalculated", RationaleName = rationaleName };
                            ChangeSelection(otherSel, newSlotConfiguration, slotToEdit);
                        }
                    }
                }
            }

            // The general program defines the rationale, so editing it pushes that rationale out
            // to the non-general programs and to every program that is not a standard one.
            if (slotToEdit == ProgramSlot.GeneralPurpose)
            {
                SynchronizeRationalesInNonGeneralPrograms(data);
                SynchronizeRationalesInNonUserPrograms(data);
            }

            AdjustComments(data, editedSlotIndex, originalComment, originalName, originalIsDefault, oldProgramTemplates);
        }

        /// <summary>
        /// Adds user program(s) to the data in the side defined by the configuration.
        /// </summary>
        /// <param name="configuration">Side and configuration of user program</param>
        /// <param name="data">The patient data.</param>
        public void Add(Sideable<SlotConfiguration> configuration, SessionData data)
        {
            if (configuration.HasBoth())
            {
                foreach (var side in data.InstrumentSelection.StrictSides())
                {
                    var selection = data.InstrumentSelection[side];
                    var rationaleName = selection.Programs.ProgramSetups.First().RationaleName;
                    var newProgramSetup = GetProgramSetup(configuration[side], rationaleName);

                    ChangeSelection(selection, newProgramSetup);
                }
            }
            else
            {
                var selectedSide = configuration.StrictSides().Single();
                if (data.InstrumentSelection.HasSide(selectedSide))
                {
                    var selection = data.InstrumentSelection[selectedSide];
                    // If the selected side is full, nothing is added to either side.
                    if (MaxSlotExceeded(selection))
                    {
                        return;
                    }

                    var rationaleName = selection.Programs.ProgramSetups.First().RationaleName;
                    var newProgramSetup = GetProgramSetup(configuration[selectedSide], rationaleName);

                    ChangeSelection(selection, newProgramSetup);

                    var otherSide = selectedSide.Flip();
                    if (data.InstrumentSelection.HasSide(otherSide))
                    {
                        var otherInstrSelection = data.InstrumentSelection[otherSide];
                        // The other side receives a shadow calculated program when it is full,
                        // when the new template is shadowable, or when the change cannot be
                        // binaural. This keeps the program count the same on both instruments.
                        if (MaxSlotExceeded(otherInstrSelection)
                            || ProgramManagerConstants.ShadowablePrograms.Contains(newProgramSetup.ProgramTemplate)
                            || !sessionInterpreter.ProgramChangePossibleBinaurally(data, otherSide))
                        {
                            var newSlotConfiguration = new ProgramSetup { ProgramTemplate = "PTM.Template.ShadowCalculated", RationaleName = rationaleName };
                            ChangeSelection(otherInstrSelection, newSlotConfiguration);
                        }
                        else
                        {
                            var otherSideNewProgramSetup = GetProgramSetup(configuration[selectedSide], rationaleName);
                            ChangeSelection(otherInstrSelection, otherSideNewProgramSetup);
                        }
                    }
                }
            }
        }

        public void RemoveConfigurationIfNecessary(Sideable<SlotConfiguration> configuration, SessionData data, Func<SlotConfiguration, StrictSide, ProgramSlot?, SessionData, bool> canPerformAction, ProgramSlot? slot = null)
        {
            foreach (var side in configuration.StrictSides())
            {
                var canDoAction = !slot.HasValue ? canPerformAction(configuration[side], side, null, data) : canPerformAction(configuration[side], side, slot.Value, data);
                if (configuration.HasSide(side) && !canDoAction)
                {
                    // Shadow configurations are kept even when the action is not possible, because
                    // they fill the other ear's slot. Other configurations are set to null.
                    if (!(configuration[side].ProgramValue.IsShadow || configuration[side].ProgramValue.Name == "PTM.Template.ShadowCalculated"))
                    {
                        configuration.Assign(side, null); //Remove configuration so it does not get presented as modified
                    }
                }
            }
        }

        public bool SetActiveProgram(ProgramSlot slot, SessionData data)
        {
            // Standard and None cannot be made active.
            if (slot == ProgramSlot.Standard || slot == ProgramSlot.None)
            {
                return false;
            }

            var numberOfUserPrograms = sessionInterpreter.CountUserPrograms(data);
            var slotToEdit = ProgramManagementToolBox.SlotToProgramNumber(slot);

            if (numberOfUserPrograms < slotToEdit)
            {
                return false;
            }

            data.FittingControlState.ActiveProgram = slot.ToProgramId();
            return true;
        }

        public ProgramSlot GetActiveProgram(SessionData data)
        {
            return data.FittingControlState.ActiveProgram.ToProgramSlot();
        }

        private bool DestinationIsSubsetOfSource(ProgramSlot source, ProgramSlot destination, SessionData data)
        {
            // With no sides present, the loop below would return true, so the check throws
            // instead.
            if (!data.InstrumentSelection.StrictSides().Any())
            {
                throw new InvalidOperationException("No sides in instrument selection.");
            }

            var sourceIndex = ProgramManagementToolBox.SlotToIndex(source);
            var destinationIndex = ProgramManagementToolBox.SlotToIndex(destination);
            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                var numOfProgram = ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection[side].Programs.ProgramSetups);
                if (sourceIndex >= numOfProgram || destinationIndex >= numOfProgram)
                {
                    return false;
                }

                var existingSourceChoices = GetPossibleExistingProgramSlots(side, source, data);
                var existingDestChoices = GetPossibleExistingProgramSlots(side, destination, data);

                // The slots can be swapped only if, on every side, each slot's current program is
                // also allowed in the other slot.
                var slotsAreInterchangeable = existingSourceChoices.Contains(ProgramManagementToolBox.ProgramSlotToConfigurationString(destination)) && existingDestChoices.Contains(ProgramManagementToolBox.ProgramSlotToConfigurationString(source));
                if (!slotsAreInterchangeable)
                {
                    return false;
                }
            }
            return true;
        }

        private string[] GetPossibleConfigurationSlots(StrictSide side, SlotConfiguration newSlotConfiguration, SessionData data)
        {
            return configurationAccessor.GetPossibleSlots(data.InstrumentSelection[side].InstrumentKey, newSlotConfiguration.ProgramValue.Name);
        }

        // retrieves the available configuration slots for the currently configured program for the side's instrument
        private string[] GetPossibleExistingProgramSlots(StrictSide side, ProgramSlot slotId, SessionData data)
        {
            var originalInstrumentSelection = sessionInterpreter.GetInstrumentUserPrograms(data, side);
            var usrPrgSlot = ProgramManagementToolBox.SlotToIndex(slotId);
            var originalSlotConfiguration = originalInstrumentSelection.Programs[usrPrgSlot];
            return configurationAccessor.GetPossibleSlots(data.InstrumentSelection[side].InstrumentKey, originalSlotConfiguration.ProgramValue.Name);
        }

        private static ProgramId ToProgramId(int i)
        {
            switch (i)
            {
                case 0:
                    return ProgramId.General;
                case 1:
                    return ProgramId.Program1;
                case 2:
                    return ProgramId.Program2;
                case 3:
                    return ProgramId.Program3;
                default:
                    throw new ArgumentException(@"Unsupported value", "i");
            }
        }

        /// <summary>
        /// A configuration without a rationale takes the rationale of the first program setup.
        /// </summary>
        private static ProgramSetup GetProgramSetup(SlotConfiguration config, string firstSlotRationalName)
        {
            return new ProgramSetup
            {
                ProgramTemplate = config.ProgramValue.Name,
                RationaleName = config.RationaleValue != null ? config.RationaleValue.Name : firstSlotRationalName
            };
        }

        /// <summary>
        /// Checks if the slot that should be edited is among the existing user
        /// program slots or if a new user program slot needs to be added.
        /// </summary>
        /// <param name="sleection">Instrument selection.</param>
        /// <param name="slotToEdit">The index of the user program slot to edit.</param>
        /// <returns>
        /// 	<c>true</c> if maximum amount of user programs is already reached;
        /// 	<c>false</c> otherwise.
        /// </returns>
        private bool MaxSlotExceeded(InstrumentSelectionData sleection, ProgramSlot slotToEdit)
        {
            var maxNumberOfPrograms = configurationAccessor.GetSlotCount(sleection.InstrumentKey);
            var numberOfEditedSlot = ProgramManagementToolBox.SlotToProgramNumber(slotToEdit);

            return maxNumberOfPrograms < numberOfEditedSlot;
        }
        /// <summary>
        /// Checks if a new user program slot can no longer be added to the instrument.
        /// </summary>
        /// <param name="selection">Instrument selection.</param>
        /// <returns>
        /// 	<c>true</c> if maximum amount of user programs is already reached;
        /// 	<c>false</c> otherwise.
        /// </returns>
        private bool MaxSlotExceeded(InstrumentSelectionData selection)
        {
            var maxNumberOfPrograms = configurationAccessor.GetSlotCount(selection.InstrumentKey);
            var numberOfEditedSlot = ProgramManagementToolBox.CountUserPrograms(selection.Programs.ProgramSetups);

            // This returns true when one more program would go over the slot count. For example,
            // with 3 programs and a slot count of 3, it returns true.
            return maxNumberOfPrograms < numberOfEditedSlot + 1;
        }
        
        private static void ChangeSelection(InstrumentSelectionData selection, ProgramSetup newProgramSetup, ProgramSlot slotToEdit)
        {
            // The replacement keeps the program id of the slot it overwrites.
            newProgramSetup.ProgramId = ProgramManagementToolBox.GetUserProgram(selection.Programs.ProgramSetups, slotToEdit).ProgramId;
            selection.Programs.ProgramSetups = ProgramManagementToolBox.SetUserProgram(selection.Programs.ProgramSetups, slotToEdit, newProgramSetup);
        }

        private static void ChangeSelection(InstrumentSelectionData selection, ProgramSetup newProgramSetup)
        {
            // The new program takes the id of the next free position. For example, with 2 programs
            // it gets Program2.
            newProgramSetup.ProgramId = ToProgramId(ProgramManagementToolBox.CountUserPrograms(selection.Programs.ProgramSetups));
            selection.Programs.ProgramSetups = ProgramManagementToolBox.AddUserProgram(selection.Programs.ProgramSetups, newProgramSetup);
        }

        /// <summary>
        /// Restore the comment on the selected program if it was stored as default.
        /// </summary>
        /// <param name="data">The patient data.</param>
        /// <param name="editIndex">The index of the user program to be changed.</param>
        /// <param name="originalComment">The comment to restore</param>
        /// <param name="originalLabel">The setup name to restore</param>
        /// <param name="originalLabelDefault">The label default flag to restore</param>
        /// <param name="originalProgramTemplates">The program template for each side before it is modified</param>
        private static void AdjustComments(SessionData data, int editIndex, string originalComment, string originalLabel, bool originalLabelDefault, Sideable<string> originalProgramTemplates)
        {
            var templatesChanged = false;

            // check if any new program template assigned by the user
            foreach (var side in originalProgramTemplates.StrictSides())
            {
                var numberOfUserPrograms = ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection[side].Programs.ProgramSetups);
                if (editIndex < numberOfUserPrograms && ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, editIndex).ProgramTemplate != originalProgramTemplates[side])
                {
                    templatesChanged = true;
                    break;
                }
            }

            string comment = null;
            string setupName = null;
            var isProgramLabelDefault = true;
            // If a template changed on any side, the label and comment are cleared and the label
            // is marked as the default. Otherwise the original values are restored on every side.
            if (!templatesChanged)
            {
                comment = originalComment;
                setupName = originalLabel;
                isProgramLabelDefault = originalLabelDefault;
            }

            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                if (editIndex < ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection[side].Programs.ProgramSetups))
                {
                    var copyProgram = ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, editIndex);
                    copyProgram.ProgramLabel = setupName;
                    copyProgram.ProgramComment = comment;
                    copyProgram.IsProgramLabelDefault = isProgramLabelDefault;
                }
            }
        }

        // Synchronizes the rationale of all non-general programs to the rationale of the general
        // program for all indicated sides
        internal static void SynchronizeRationalesInNonGeneralPrograms(SessionData data)
        {
            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                var instrumentSelection = data.InstrumentSelection[side];
                // Index 0 is the general program itself, so the loop starts at 1. Programs with a
                // general template keep their own rationale.
                for (var i = 1; i < ProgramManagementToolBox.CountUserPrograms(instrumentSelection.Programs.ProgramSetups); i++)
                {
                    if (!ProgramManagementToolBox.IsProgramTemplateGeneral(ProgramManagementToolBox.GetUserProgram(instrumentSelection.Programs.ProgramSetups, i).ProgramTemplate))
                    {
                        ProgramManagementToolBox.GetUserProgram(instrumentSelection.Programs.ProgramSetups, i).RationaleName = instrumentSelection.Programs[ProgramId.General].RationaleName;
                    }
                }
            }
        }

        // Synchronizes the rationale in all system programs to the rationale of the general
        // program for all indicated sides
        internal static void SynchronizeRationalesInNonUserPrograms(SessionData data)
        {
            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                var instrumentSelection = data.InstrumentSelection[side];
                var generalProgramRationale = instrumentSelection.Programs[ProgramId.General].RationaleName;
                foreach (var programSetup in instrumentSelection.Programs.ProgramSetups.Where(setup => !setup.ProgramId.IsStandardProgram()))
                {
                    programSetup.RationaleName = generalProgramRationale;
                }
            }
        }

        // Returns an array of booleans stating whether the rationales in the corresponding programs on each side are the same or not
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "data", Justification = "False positive")]
        internal static Sideable<bool> ProgramSlotRationalesAreDifferent(ProgramSlot firstSlot, ProgramSlot secondSlot, SessionData data)
        {
            var areDifferent = new Sideable<bool>();

            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                var firstProgram = ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, firstSlot);
                var secondProgram = ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection[side].Programs.ProgramSetups, secondSlot);
                areDifferent.Assign(side, firstProgram.RationaleName != secondProgram.RationaleName);
            }

            return areDifferent;
        }
    }
}
