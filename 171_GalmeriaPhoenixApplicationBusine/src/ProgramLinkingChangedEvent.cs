/*
 * Self-typed PhoenixEvent pairing a fitting session id with a boolean holding the new linking
 * state.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class ProgramLinkingChangedEvent : PhoenixEvent<ProgramLinkingChangedEvent>
{
    public string FittingSessionId { get; set; }

    public bool NewState { get; set; }
}
