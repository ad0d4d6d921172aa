using System.ServiceModel;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings;

/// <summary>
/// WCF service contract keyed by session id. Saving replaces any earlier snapshot, so a later read
/// returns only the most recent transfer. Clearing removes every stored item for that session; the
/// contract offers no partial removal.
/// </summary>
[ServiceContract]
public interface ITransferSettingsReportDataStorage
{ 
  /// <summary>
  /// This method is used to store snapshot of data involved in most recent 
  /// perform transfer settings operation for particular session.
  /// While storing new metadata, any previously stored values are to be cleaned up.
  /// </summary>
  /// <param name="sessionId">session id for which data is to be stored</param>
  /// <param name="snapshot"></param>
  [OperationContract]
  void SaveTransferOperationDetailsInSession(string sessionId, TransferSettingsOperationDetailsForReport snapshot);

  /// <summary>
  /// This method returns snapshot of data involved in transfer settings operation performed for session
  /// </summary>
  /// <param name="sessionId">Id of session for which transfer settings metadata are to be fetched </param>
  /// <returns>data collected during transfer settings operation for particular session</returns>
  [OperationContract]
  TransferSettingsOperationDetailsForReport ReadTransferOperationDetailsFromSession(string sessionId);

  /// <summary>
  /// This method enables clean up of all metadata that were stored for session.
  /// In theory service does not see need to cleanup only partially as metadata
  /// are oresistent by their nature.
  /// </summary>
  /// <param name="sessionId">Id of session for which metadata are to be cleared.</param>
  [OperationContract]
  void ClearMetadataStoredForSession(string sessionId);
}
