/*
 * Returns an IOfficeImcAccessor for a connection key through one request-reply WCF operation.
 */
using System.ServiceModel;


namespace Galmeria.Phoenix.BusinessLogic.Office
{
  [ServiceContract(), ContextResolver(typeof(OfficeContextResolver))]
  public interface IOfficeImcAccessorProvider
  {
    [OperationContract()]
    IOfficeImcAccessor GetImcAccessor(OfficeConnectionKey connectionKey);
  }
}
