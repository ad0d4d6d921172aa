/*
 * Carries the remote assistance id that BeforeConnectedState puts into a new session context. A
 * null id throws here, before any transition runs.
 */
using System;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers
{
    internal class ConnectCommand
    {
        public ConnectCommand(string remoteAssistanceId)
        {
            RemoteAssistanceId = remoteAssistanceId ?? throw new ArgumentNullException(nameof(remoteAssistanceId));
        }

        public string RemoteAssistanceId { get; }
    }
}
