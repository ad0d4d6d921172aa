using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings;

/// <summary>
/// Defines interface enabling to determine a dscription of transfer settings source
/// session. 
/// </summary>
public interface ITransferSettingsSourceSessionDescriptionProvider
{
  /// <summary>
  /// For selected client and source session this method determines its description.
  /// </summary>
  /// <param name="sourceSessionInfo">contains information about source session was requested</param>
  /// <param name="clientId">the client info</param>
  /// <param name="includeInstrumentNames">if includeInstrumentNames is true then instrumentNames will be included in the description</param>
  TransferSettingsSourceSessionDescription GetDescription(TransferSettingsSourceSessionInfo sourceSessionInfo, OfficeClientId clientId, bool includeInstrumentNames);
}
