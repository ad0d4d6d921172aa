/*
 * Declares two self-typed PhoenixEvents for one fitting session: a state change with an
 * active-program-changed flag, and an operation failure. Both carry a nullable
 * ProgramManagerOperation, so a null value means no operation was supplied. The two classes share
 * no base beyond PhoenixEvent.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class ProgramManagerStateChangedEvent : PhoenixEvent<ProgramManagerStateChangedEvent>
{
    public string FittingSessionId { get; set; }

    public bool IsActiveProgramChanged { get; set; }

    public ProgramManagerOperation? ProgramManagerOperation { get; set; }
}

public class ProgramManagerOperationFailedEvent : PhoenixEvent<ProgramManagerOperationFailedEvent>
{
    public string FittingSessionId { get; set; }

    public ProgramManagerOperation? ProgramManagerOperation { get; set; }
}
