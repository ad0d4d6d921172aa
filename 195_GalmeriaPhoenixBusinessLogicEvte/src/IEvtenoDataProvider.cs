using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;

[ServiceContract]
public interface IEvtenoDataProvider
{
    /// <summary>
    /// Returns the delivery outcome in EvtenoInfo.EvtenoStatus.
    /// </summary>
    [OperationContract]
    EvtenoInfo SendData(string sessionId, string officeClientIdSerialized, EvtenoLocalizedInformation localizedInformation);
}
