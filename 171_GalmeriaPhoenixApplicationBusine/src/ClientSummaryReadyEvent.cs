/*
 * Self-typed PhoenixEvent delivering an array of OfficeClientSummary objects through a single
 * settable property.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class ClientSummaryReadyEvent : PhoenixEvent<ClientSummaryReadyEvent>
  {
    public OfficeClientSummary[] ClientSummaries { get; set; }
  }
}
