/*
 * Declares follow-up adjustments to SessionData after slot changes. Copy, swap, move and delete
 * each have an Adjust method taking the affected slots, alongside prescribing one slot, updating a
 * destination side, and checking a connection.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    internal interface ISessionDataAccessor
    {
        void CopyAdjust(SessionData data, ProgramSlot source, ProgramSlot destination);

        void Prescribe(SessionData data, ProgramSlot slotToPrescribe);

        void UpdateDestination(SessionData data, StrictSide destination);

        void SwapAdjust(SessionData data, ProgramSlot source, ProgramSlot destination);

        void DeleteAdjust(SessionData data, ProgramSlot removedSlot);

        bool HasConnection(MediumConnectionSession mediumConnection);

        void MoveAdjust(SessionData data, ProgramSlot source, ProgramSlot destination);
    }
}
