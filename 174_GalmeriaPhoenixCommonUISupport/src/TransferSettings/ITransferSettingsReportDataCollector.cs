using System.ServiceModel;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings;

/// <summary>
/// WCF service contract, so both members are operation contracts callable across the service
/// boundary. The session to update is passed apart from source and target, so it may match either
/// one.
/// </summary>
[ServiceContract]
/// <summary>
/// Collects data to be used for transfer settings report generation.
/// </summary>
public interface ITransferSettingsReportDataCollector
{
  /// <summary>
  /// This method shall be used to update MostRecentTransferSettingsOperationDetails 
  /// stored in specified for current session.
  /// </summary>
  /// <param name="sessionToUpdateId">id of session for which <see cref="sessionToUpdateId"/>
  /// is to be stored.</param>
  /// <param name="sourceSessionId">id of transfer settings source session</param>
  /// <param name="targetSessionId">id of transfer settings target session</param>
  [OperationContract]
  void UpdateMostRecentTransferSettingsOperationDetails(string sessionToUpdateId, string sourceSessionId, string targetSessionId);

  /// <summary>
  /// This method forces clean up of SessionMetadata.TransferSettingsSourceSession for particular
  /// session because it should not be valid once session is open again.
  /// </summary>
  /// <param name="sessionId"></param>
  [OperationContract]
  void FreeResourcesKeptToEnableTransferSettingsReportGeneration(string sessionId);
}
