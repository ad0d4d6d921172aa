/*
 * Self-typed PhoenixEvent carrying only a Guid request id, with no fitting session id.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class RemoteAssistanceDisconnectCompletedEvent : PhoenixEvent<RemoteAssistanceDisconnectCompletedEvent>
{
    public Guid RequestId { get; set; }
}
