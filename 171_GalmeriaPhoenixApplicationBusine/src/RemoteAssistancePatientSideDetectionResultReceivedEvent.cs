/*
 * Self-typed PhoenixEvent pairing a fitting session id with the DetectionResultInfo produced by
 * patient side detection.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class RemoteAssistancePatientSideDetectionResultReceivedEvent : PhoenixEvent<RemoteAssistancePatientSideDetectionResultReceivedEvent>
{
    public string FittingSessionId { get; set; }

    public DetectionResultInfo Info { get; set; }
}
