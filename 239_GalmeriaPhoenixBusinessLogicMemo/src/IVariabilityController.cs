/*
 * Declares how data-logging tabs, features and per-side session filtering are derived from a
 * fitting session id.
 */
namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
	internal interface IVariabilityController
	{
		string[] GetTabSetup(string fittingSessionId);

		string[] AvailableFeatures(string fittingSessionId);

		Sideable<MemorySession[]> FilterSessions(Sideable<MemorySession>[] memorySessions, string fittingSessionId);
	}
}
