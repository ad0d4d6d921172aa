/*
 * Self-typed PhoenixEvent with the same connection key, error, source and retry id fields as
 * OfficeErrorOccuredEvent, but without the recovery flag.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class OfficeErrorRetrySuccessfulEvent : PhoenixEvent<OfficeErrorRetrySuccessfulEvent>
  {
    public OfficeConnectionKey ConnectionKey { get; set; }

    public OfficeError OfficeError { get; set; }

    public string Source { get; set; }

    public string RetryId { get; set; }
  }
}
