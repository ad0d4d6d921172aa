/*
 * WCF service contract exposing one operation that receives a fitting session identifier.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.EventBroker
{
    [ServiceContract]
    public interface ICacheBroker
    {
        [OperationContract]
        void InvalidateCacheRequested(string fittingSessionId);
    }
}
