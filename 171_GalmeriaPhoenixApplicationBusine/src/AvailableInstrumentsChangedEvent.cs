using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Indicate the available instrument list has changed.
    /// </summary>
    public class AvailableInstrumentsChangedEvent : PhoenixEvent<AvailableInstrumentsChangedEvent>
    {
    }
}
