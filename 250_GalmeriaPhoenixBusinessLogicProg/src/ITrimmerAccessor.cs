// using Syrora.AudiologyService.Contracts;
// using Syrora.MpConfig.Contracts;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    /// <summary>
    /// Contract for applying rule enforcement, label handling, assignment transfer and autophone
    /// steps to SessionData.
    /// </summary>
    internal interface ITrimmerAccessor
    {
        void UpdateProgramSlotAssignmentGlobal(SessionData data, StrictSide side);

        void EnforceShadowProgramsRules(SessionData data);

        /// <summary>
        /// Receives the original and the current session data as separate arguments, in that order,
        /// as RestoreAutophoneSettings does.
        /// </summary>
        void EnforceTrimmerRules(SessionData originalData, SessionData currentData);

        void RestoreAutophoneSettings(SessionData originalData, SessionData currentData);

        void ValidateAssignedAutophoneProgram(SessionData data);

        void EnableProgramSwitch(SessionData data);

        /// <summary>
        /// Returns bool, unlike the other label members.
        /// </summary>
        bool SetProgramLabel(SessionData data, ProgramSlot slot, string label);

        string GetProgramLabelFromProdRegs(SessionData data, StrictSide side, ProgramId program);

        void TakeLabelsFromSessionData(SessionData data);

        void UpdateVCAfterDeleteProgram(SessionData data);

        /// <summary>
        /// Takes basisData and a SystemProdRegs and returns a SystemProdRegs, unlike the void
        /// members.
        /// </summary>
        SystemProdRegs TransferAdapationManagerConfiguration(SessionData basisData, SystemProdRegs prodRegs);

        void TransferProgramsAssignment(StrictSide source, StrictSide destination, SessionData data);
    }
}
