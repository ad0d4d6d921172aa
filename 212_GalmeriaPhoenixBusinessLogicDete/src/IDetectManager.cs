namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
	/// <summary>
	/// The detect manager as the application calls it: IDetectManagerBase with a plain fitting-session id (the members
	/// 179's one-window detection view model and replacement step and its beep service call).
	/// </summary>
	public interface IDetectManager
	{
		void StartDetection(string fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying, bool unlockNoahEvents = false);
		bool StopDetection(string fittingSessionId);
		void PlaySpottingBeeps(string fittingSessionId, string communicationChannel, int volume);
		void SetCommunicationChannel(string fittingSessionId, Sideable<string> communicationChannel);
		void ClearDetection(string fittingSessionId);
	}
}
