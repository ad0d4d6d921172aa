/*
 * Suspends and resumes event delivery for a fitting session by blocking and unblocking an action
 * queue context built from the session id.
 */
#nullable enable

using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.EventBroker;

[Export(typeof(IEventBrokerSuspensionSupport), IsSingleton = true)]
class FittingEngineEventBrokerSuspensionSupport : IEventBrokerSuspensionSupport
{
	readonly IActionQueueBlockingController _actionQueueBlockingController;

	[ImportingConstructor]
	public FittingEngineEventBrokerSuspensionSupport(IActionQueueBlockingController actionQueueBlockingController)
	{
		_actionQueueBlockingController = actionQueueBlockingController;
	}

	public void SuspendEvents(string fittingSessionId)
	{
		_actionQueueBlockingController.BlockContext(Context(fittingSessionId), false);
	}

	public void ResumeEvents(string fittingSessionId)
	{
		_actionQueueBlockingController.UnblockContext(Context(fittingSessionId));
	}

	/// <summary>
	/// Both calls go through this helper, so resume always targets the same context key that
	/// suspend blocked.
	/// </summary>
	static string Context(string fittingSessionId)
	{
		// For session "abc" the key is "abc/CALLBACK".
		return $"{fittingSessionId}/CALLBACK";
	}
}
