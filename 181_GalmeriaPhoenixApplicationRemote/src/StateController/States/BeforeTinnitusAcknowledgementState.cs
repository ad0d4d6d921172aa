/*
 * State that holds the session context while the tinnitus warning waits for acknowledgement. A
 * null context throws.
 */
using System;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public sealed class BeforeTinnitusAcknowledgementState : RemoteAssistanceStateBase
    {
        public BeforeTinnitusAcknowledgementState(RemoteAssistanceSessionContext sessionContext)
        {
            SessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
        }

        public RemoteAssistanceSessionContext SessionContext { get; }

        public override string ToString()
        {
            return $"{nameof(BeforeTinnitusAcknowledgementState)}: []";
        }
    }
}
