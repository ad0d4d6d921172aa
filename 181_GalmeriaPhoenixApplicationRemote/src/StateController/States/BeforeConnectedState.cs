/*
 * Holds the session context and the result of the last cloud operation while no connection is
 * open. A null context throws.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public sealed class BeforeConnectedState : RemoteAssistanceStateBase
    {
        public BeforeConnectedState(RemoteAssistanceSessionContext sessionContext, RemoteAssistanceCloudOperationResult connectResult)
        {
            SessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
            ConnectResult = connectResult;
        }

        public RemoteAssistanceSessionContext SessionContext { get; }
        /// <summary>
        /// Set to Success when this state is reached after saving the audio and video selection or
        /// after a finished visit disconnect.
        /// </summary>
        public RemoteAssistanceCloudOperationResult ConnectResult { get; }

        public override string ToString()
        {
            // Includes the session context's own ToString text.
            return $"{nameof(BeforeConnectedState)}: [{nameof(SessionContext)}: {SessionContext}, {nameof(ConnectResult)} ]";
        }
    }
}
