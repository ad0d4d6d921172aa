/*
 * Self-typed PhoenixEvent carrying the OfficeConnectionKey of the connection that the request
 * concerns.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class NoahSwitchPatientRequestEvent : PhoenixEvent<NoahSwitchPatientRequestEvent>
  {
    public OfficeConnectionKey ConnectionKey { get; set; }
  }
}
