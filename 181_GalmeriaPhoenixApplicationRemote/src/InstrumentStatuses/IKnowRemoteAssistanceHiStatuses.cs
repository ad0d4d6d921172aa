/*
 * Read-only view of per-side programming state plus one instruments programming notification
 * value.
 */
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.InstrumentStatuses;

public interface IKnowRemoteAssistanceHiStatuses
{
    Sideable<HearingInstrumentProgrammingState> HearingInstrumentProgrammingState { get; }

    InstrumentsProgrammingNotification InstrumentsProgrammingNotification { get; }
}
