/*
 * Event describing which sides of a fitting session were connected before and after a change.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
	public class ConnectedSidesChangedEvent : PhoenixEvent<ConnectedSidesChangedEvent>
	{
		public string FittingSessionId { get; set; }

		public IEnumerable<StrictSide> OldSides { get; set; }

		public IEnumerable<StrictSide> NewSides { get; set; }

		/// <summary>
		/// Internal per-side connection info, read by the extension methods to answer status and
		/// expectation queries.
		/// </summary>
		internal Sideable<ConnectInfo> InternalInfo { get; set; }
	}
}
