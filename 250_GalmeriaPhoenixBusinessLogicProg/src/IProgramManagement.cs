/*
 * Declares the internal program-slot operations on a SessionData. Most actions (copy, swap, move,
 * delete, edit, add) have a bool Can query taking the same slots, so callers can check before
 * acting. The side-level copies take a source and a destination StrictSide instead of ProgramSlot
 * values.
 */
using System;
// using Phoenix.ApplicationService.LoggingServiceInterface;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    internal interface IProgramManagement
    {
        bool CanAdd(StrictSide side, SessionData data);

        int GetMaxNumberOfSlots(StrictSide side, SessionData data);

        /// <summary>
        /// Checks one SlotConfiguration against an explicit side, whereas Edit takes a
        /// Sideable&lt;SlotConfiguration&gt; that carries the sides together.
        /// </summary>
        bool CanEdit(SlotConfiguration newSlotConfiguration, StrictSide side, ProgramSlot slotId, SessionData data);

        bool CanCopy(ProgramSlot source, ProgramSlot destination, SessionData data);

        bool CanCopyProgramsAssignment(StrictSide source, StrictSide destination, SessionData data);

        bool CanDelete(ProgramSlot slotId, SessionData data);

        bool CanSwap(ProgramSlot source, ProgramSlot destination, SessionData data);

        bool CanMove(ProgramSlot source, ProgramSlot destination, SessionData data);

        void Copy(ProgramSlot source, ProgramSlot destination, SessionData data);

        void CopyProgramSetups(StrictSide source, StrictSide destination, SessionData data);

        void CopyProgramUnits(StrictSide source, StrictSide destination, SessionData data);

        void Swap(ProgramSlot source, ProgramSlot destination, SessionData data);

        void Delete(ProgramSlot slotId, SessionData data);

        void Edit(Sideable<SlotConfiguration> newConfiguration, ProgramSlot slotToEdit, SessionData data);

        void Add(Sideable<SlotConfiguration> configuration, SessionData data);

        /// <summary>
        /// Returns bool, unlike the other actions, which are void.
        /// </summary>
        bool SetActiveProgram(ProgramSlot slot, SessionData data);

        ProgramSlot GetActiveProgram(SessionData data);

        void Move(ProgramSlot source, ProgramSlot destination, SessionData data);

        /// <summary>
        /// The predicate's parameters follow CanEdit's order, except that its slot is nullable.
        /// Since slot defaults to null, the predicate may receive no slot.
        /// </summary>
        void RemoveConfigurationIfNecessary(
            Sideable<SlotConfiguration> configuration,
            SessionData data,
            Func<SlotConfiguration, StrictSide, ProgramSlot?, SessionData, bool> canPerformAction,
            ProgramSlot? slot = null);
    }
}
