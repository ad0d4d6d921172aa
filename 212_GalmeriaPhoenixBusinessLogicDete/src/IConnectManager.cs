using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
	/// <summary>
	/// The connect manager as the application calls it: IConnectManagerBase with a plain fitting-session id and
	/// one-way calls (the members the application layer and the UI call).
	/// </summary>
	public interface IConnectManager
	{
		void Connect(string fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying);
		void Connect(string fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying, StrictSide sideToConnect);
		void ConnectToDetectedInstruments(string fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying);
		void ConnectToSelectedInstruments(string fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying);
		void Disconnect(string fittingSessionId, bool flushData = false, bool batteryProtectionMode = false, bool clearEndUserSettings = false);
		void Disconnect(string fittingSessionId, StrictSide[] sides, bool flushData = false, bool batteryProtectionMode = false, bool clearEndUserSettings = false);
		void DisconnectWithRevert(string fittingSessionId);
		void DisconnectMedium(string fittingSessionId);
		void Retry(string fittingSessionId);
		bool CanRetry(string fittingSessionId);
		Sideable<ConnectInfo> GetConnectInfo(string fittingSessionId);
		bool IsDataLeakage(string fittingSessionId, bool isDemoFlex, string newSerialNumber);
		// 179's replacement step clears the recommendation before it connects to the detected instruments
		void ClearAutoConnectRecommended(string fittingSessionId);
	}
}
