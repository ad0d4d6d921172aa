using System.ServiceModel;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ProgramManager
{
    /// <summary>
    /// The program manager of a fitting session (written from its callers in the business-tier facade).
    /// </summary>
    [ServiceContract]
    public interface IProgramManager
    {
        /// <summary>
        /// The program slot that is active in the session.
        /// </summary>
        [OperationContract]
        ProgramSlot GetActiveProgram(string fittingSessionId);

        [OperationContract]
        void SetActiveProgram(string fittingSessionId, ProgramSlot slotId);

        /// <summary>
        /// The programs of each side's instrument (empty lists for a side without instrument).
        /// </summary>
        [OperationContract]
        Sideable<InstrumentPrograms> GetCurrentConfiguration(string fittingSessionId);

        /// <summary>
        /// The program configurations the session's instruments can take.
        /// </summary>
        [OperationContract]
        ProgramConfig[] GetAvailablePrograms(string fittingSessionId);

        [OperationContract]
        bool GetProgramLinking(string fittingSessionId);

        [OperationContract]
        void SetProgramLinking(string fittingSessionId, bool linkPrograms);

        [OperationContract]
        SlotDescription[] GetSlotDescriptions(string fittingSessionId, bool standardProgramsOnly = false);

        [OperationContract]
        bool SetSlotDescriptions(string fittingSessionId, params SlotDescription[] slotDescriptions);

        [OperationContract]
        bool SetDefaultLabel(string fittingSessionId, string label);

        /// <summary>
        /// The slot labels that differ between the two sides, per side.
        /// </summary>
        [OperationContract]
        Sideable<SlotDescription[]> GetProgramLabelMismatch(string fittingSessionId, bool standardProgramsOnly);

        [OperationContract]
        void Add(string fittingSessionId, Sideable<SlotConfiguration> configuration, ProgramSlot baseProgram = ProgramSlot.None);

        [OperationContract]
        bool Edit(string fittingSessionId, Sideable<SlotConfiguration> configuration, ProgramSlot slotId, ProgramSlot? baseProgram = null);

        [OperationContract]
        bool Copy(string fittingSessionId, ProgramSlot source, ProgramSlot destination);

        [OperationContract]
        bool Delete(string fittingSessionId, ProgramSlot slotId);

        [OperationContract]
        bool Swap(string fittingSessionId, ProgramSlot source, ProgramSlot destination);

        [OperationContract]
        bool Move(string fittingSessionId, ProgramSlot source, ProgramSlot destination);

        [OperationContract]
        bool CanCopy(string fittingSessionId, ProgramSlot source, ProgramSlot destination);

        [OperationContract]
        bool CanDelete(string fittingSessionId, ProgramSlot slotId);

        [OperationContract]
        bool CanSwap(string fittingSessionId, ProgramSlot source, ProgramSlot destination);

        [OperationContract]
        bool CanMove(string fittingSessionId, ProgramSlot source, ProgramSlot destination);
    }
}
