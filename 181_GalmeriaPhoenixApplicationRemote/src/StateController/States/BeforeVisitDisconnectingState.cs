/*
 * State that holds the session context while a disconnect started before a visit is in progress.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public class BeforeVisitDisconnectingState : RemoteAssistanceStateBase
    {
        /// <summary>
        /// Can be replaced after construction, and the constructor stores whatever it receives,
        /// null included.
        /// </summary>
        public RemoteAssistanceSessionContext SessionContext { get; set; }

        public BeforeVisitDisconnectingState(RemoteAssistanceSessionContext sessionContext)
        {
            SessionContext = sessionContext;
        }

        public override string ToString()
        {
            return $"{nameof(BeforeVisitDisconnectingState)}: [{nameof(SessionContext)}: {SessionContext}]";
        }
    }
}
