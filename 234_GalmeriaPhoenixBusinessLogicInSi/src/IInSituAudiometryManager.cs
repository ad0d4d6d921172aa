/*
 * WCF service contract for in-situ audiometry, keyed by fitting session and, for mode and tone
 * commands, by ear side. Commands that change state are one-way, so callers get no reply or fault
 * back and cannot tell when they finish. The queries return values and carry SkipQueue.
 */
namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager
{
	using System.ServiceModel;


	[ServiceContract]
	public interface IInSituAudiometryManager
	{
		[OperationContract(IsOneWay = true)]
		void EnterInSituMode(string fittingSessionId, StrictSide side, EnterInSituModeReason reason);

		[OperationContract(IsOneWay = true)]
		void ExitInSituMode(string fittingSessionId, StrictSide side, ExitInSituModeReason reason);

		[OperationContract(IsOneWay = true)]
		void PlayTone(string fittingSessionId, StrictSide side, ToneType toneType, double frequency, double level);

		[OperationContract(IsOneWay = true)]
		void StopTone(string fittingSessionId);

		[OperationContract(IsOneWay = true)]
		void EnableTalkOver(string fittingSessionId);

		[OperationContract(IsOneWay = true)]
		void DisableTalkOver(string fittingSessionId);

		[OperationContract]
		[SkipQueue]
		Result<double> GetNoiseLevel(string sessionId);

		[OperationContract]
		[SkipQueue]
		Result<Sideable<double[]>> GetAvailableFrequencies(string fittingSessionId);

		[OperationContract]
		[SkipQueue]
		Result<Sideable<bool>> HasAirBoneGap(string fittingSessionId);

		[OperationContract]
		[SkipQueue]
		Result<Sideable<bool>> AreInstrumentsSupported(string fittingSessionId);

		/// <summary>
		/// The only operation with no session argument, so the limit it returns cannot depend on a
		/// fitting session.
		/// </summary>
		[OperationContract]
		[SkipQueue]
		Result<double> GetSoundLevelSafetyLimit();

		/// <summary>
		/// Unlike the other queries, this returns the set directly instead of wrapping it in
		/// Result.
		/// </summary>
		[OperationContract]
		[SkipQueue]
		InSituAudiometryNoiseRatingConfigurationSet GetInSituAudiometryNoiseRatingSet(string fittingSessionId);
	}
}
