/*
 * Connect opens a connection and returns the OfficeConnectionKey that every other member except
 * GetOfficeSummary takes. The other members list modules, read capabilities and summaries, answer
 * Noah disconnect and patient-switch requests, abort operations and disconnect. Disconnect, abort
 * and the Noah replies are one-way.
 */
using System.ServiceModel;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
  [ServiceContract(), ContextResolver(typeof(OfficeContextResolver))]
  public interface IOfficeSystemManager
  {
    [OperationContract()]
    OfficeConnectionKey Connect(OfficeConnectionParameters connectionParameters);

    [OperationContract()]
    OfficeModuleDescriptor[] GetModuleList(OfficeConnectionKey connectionKey, OfficeModuleType moduleType);

    [OperationContract(IsOneWay = true)]
    void Disconnect(OfficeConnectionKey connection);

    [OperationContract(IsOneWay = true), SkipQueue()]
    void AbortAllOperations(OfficeConnectionKey connection);

    [OperationContract()]
    OfficeCapabilities GetOfficeCapabilities(OfficeConnectionKey connection);

    /// <summary>
    /// GetOfficeSummary takes no key and overrides the contract's ContextResolver with
    /// ConstantQueueContextResolver.
    /// </summary>
    [OperationContract(), ContextResolver(typeof(ConstantQueueContextResolver))]
    OfficeSummary GetOfficeSummary();

    [OperationContract()]
    OfficeServerMachineSummary GetOfficeServerMachineSummary(OfficeConnectionKey connectionKey);

    [OperationContract(IsOneWay = true)]
    void NoahDisconnectRequestReply(OfficeConnectionKey connection, bool acceptToDisconnect);

    [OperationContract(IsOneWay = true)]
    void NoahSwitchPatientRequestReply(OfficeConnectionKey connection, bool acceptToSwitchPatient);
  }
}
