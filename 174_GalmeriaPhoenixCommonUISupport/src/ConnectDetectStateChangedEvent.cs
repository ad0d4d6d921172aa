/*
 * Event carrying a session's new connect-detect state.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
	public class ConnectDetectStateChangedEvent : PhoenixEvent<ConnectDetectStateChangedEvent>
	{
		public ConnectDetectState NewState { get; set; }

		public string FittingSessionId { get; set; }
	}
}
