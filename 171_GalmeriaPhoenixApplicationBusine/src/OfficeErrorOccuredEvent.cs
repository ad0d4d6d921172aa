/*
 * Self-typed PhoenixEvent reporting an OfficeError on one connection, together with a source
 * string, a flag for whether recovery is possible, and a retry id string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class OfficeErrorOccuredEvent : PhoenixEvent<OfficeErrorOccuredEvent>
  {
    public OfficeConnectionKey ConnectionKey { get; set; }

    public string Source { get; set; }

    public OfficeError Error { get; set; }

    public bool CanRecover { get; set; }

    public string RetryId { get; set; }
  }
}
