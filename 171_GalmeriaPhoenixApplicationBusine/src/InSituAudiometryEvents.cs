/*
 * Two event payloads carrying only a nullable fitting session id: one for a change in Bc
 * inclusion, one for changed fine-tuning assistant data.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometry;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public class BcInclusionChangedEvent : PhoenixEvent<BcInclusionChangedEvent>
    {
        public string? FittingSessionId { get; set; }
    }

    public class FineTuningAssistantDataChangedEvent : PhoenixEvent<FineTuningAssistantDataChangedEvent>
    {
        public string? FittingSessionId { get; set; }
    }
}
