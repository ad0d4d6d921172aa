/*
 * Switches and reads a per-connection activity-log flag and appends log entries for a client,
 * optionally tied to sessions. It reads the log for every client of a connection or for chosen
 * client ids. Switching and appending are one-way, so the caller gets no confirmation or fault
 * back.
 */
using System.ServiceModel;


namespace Galmeria.Phoenix.BusinessLogic.Office
{
  [ServiceContract(), ContextResolver(typeof(OfficeContextResolver))]
  public interface IOfficeLoggingDataManager
  {
    [OperationContract(IsOneWay = true)]
    void SetHipaaActivityLogEnabled(OfficeConnectionKey connection, bool isEnabled);

    [OperationContract()]
    bool GetHipaaActivityLogEnabled(OfficeConnectionKey connection);

    [OperationContract(IsOneWay = true)]
    void AddHipaaActivityLog(OfficeClientId clientId, OfficeHipaaActivityType activityType);

    [OperationContract(IsOneWay = true)]
    void AddHipaaActivityLog(OfficeClientId clientId, OfficeSessionId[] sessionId, OfficeHipaaActivityType activityType);

    [OperationContract()]
    OfficeHipaaActivityLog[] GetHipaaActivityLogForAllClients(OfficeConnectionKey connection);

    [OperationContract()]
    OfficeHipaaActivityLog[] GetHipaaActivityLogForSelectedClients(OfficeClientId[] clientId);
  }
}
