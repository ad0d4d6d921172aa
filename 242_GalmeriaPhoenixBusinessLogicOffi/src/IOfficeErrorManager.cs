/*
 * Retries or cancels a pending office error, named by the same connection key and retry id that
 * OfficeErrorOccured carries.
 */
using System.ServiceModel;


namespace Galmeria.Phoenix.BusinessLogic.Office
{
  [ServiceContract()]
  public interface IOfficeErrorManager
  {
    [OperationContract(IsOneWay = true)]
    void Retry(OfficeConnectionKey connectionKey, string retryId);

    [OperationContract(IsOneWay = true)]
    void Cancel(OfficeConnectionKey connectionKey, string retryId);
  }
}
