/*
 * Makes sure Program1 is the active program before a transfer. If the given session has another
 * program active, it switches that session and every currently active temporary session to
 * Program1. If the session is already on Program1, nothing is written, so temporary sessions keep
 * whatever program they had.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    [Export(typeof(ITransferSettingsPrerequisitesSetter), IsSingleton = true)]
    internal class TransferSettingsPrerequisitesSetter : ITransferSettingsPrerequisitesSetter
    {
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;

        [ImportingConstructor]
        public TransferSettingsPrerequisitesSetter(Lazy<IProgramManager> programManager, Lazy<ITemporarySessionManager> temporarySessionManager)
        {
            this.programManager = programManager;
            this.temporarySessionManager = temporarySessionManager;
        }

        public void EnsureProgram1IsSet(string sessionId)
        {
            if (!IsP1Program(sessionId))
            {
                ChangeProgramToP1(sessionId);
            }
        }

        private bool IsP1Program(string sessionId)
        {
            return programManager.Value.GetActiveProgram(sessionId) == BusinessLogic.ProgramSlot.Program1;
        }

        private void ChangeProgramToP1(string sessionId)
        {
            programManager.Value.SetActiveProgram(sessionId, BusinessLogic.ProgramSlot.Program1);

            // The temporary sessions are read at call time and each is switched as well, so after
            // this call all of them report Program1 as active.
            foreach (var tempSession in temporarySessionManager.Value.ActiveTemporarySessions)
            {
                programManager.Value.SetActiveProgram(tempSession.SessionId, BusinessLogic.ProgramSlot.Program1);
            }
        }
    }
}
