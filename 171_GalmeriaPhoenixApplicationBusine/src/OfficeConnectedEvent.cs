/*
 * Self-typed PhoenixEvent pairing the OfficeConnectionKey of a new connection with the
 * OfficeCapabilities reported for it.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class OfficeConnectedEvent : PhoenixEvent<OfficeConnectedEvent>
  {
    public OfficeConnectionKey Connection { get; set; }

    public OfficeCapabilities Capabilities { get; set; }
  }
}
