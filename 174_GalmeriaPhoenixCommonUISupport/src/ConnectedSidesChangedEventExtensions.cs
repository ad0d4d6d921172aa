/*
 * Compares the OldSides and NewSides of a connected-sides event to answer which sides were gained
 * or lost. The status and expectation queries defer to the internal per-side info instead.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support
{
	public static class ConnectedSidesChangedEventExtensions
	{
		public static bool ConnectionLostOnAnySide(this ConnectedSidesChangedEvent eventData)
		{
			return eventData.InternalInfo.IsInStatus(InstrumentConnectionStatus.NotConnected);
		}

		public static StrictSide[] NewlyDisconnectedSides(this ConnectedSidesChangedEvent eventData)
		{
			// Sides in OldSides but not in NewSides; for example, old {Left, Right} and new {Left}
			// gives [Right].
			return eventData.OldSides.Where((StrictSide s) => !eventData.NewSides.Contains(s)).ToArray();
		}

		public static StrictSide[] NewlyConnectedSides(this ConnectedSidesChangedEvent eventData)
		{
			return eventData.NewSides.Where((StrictSide s) => !eventData.OldSides.Contains(s)).ToArray();
		}

		public static bool GainedConnection(this ConnectedSidesChangedEvent eventData)
		{
			// True if any side in NewSides is absent from OldSides.
			return eventData.NewSides.Any((StrictSide s) => !eventData.OldSides.Contains(s));
		}

		public static bool GainedConnection(this ConnectedSidesChangedEvent eventData, StrictSide side)
		{
			// A side that was already connected is never counted as gained.
			if (!eventData.OldSides.Contains(side))
			{
				return eventData.NewSides.Contains(side);
			}
			return false;
		}

		public static bool IsAnySideConnected(this ConnectedSidesChangedEvent eventData)
		{
			return eventData.NewSides.Any();
		}

		public static bool IsSideConnected(this ConnectedSidesChangedEvent eventData, StrictSide side)
		{
			return eventData.NewSides.Contains(side);
		}

		public static bool ExpectingSide(this ConnectedSidesChangedEvent eventData, StrictSide side)
		{
			// Returns false when no internal info was attached to the event.
			return eventData.InternalInfo?.HasSide(side) ?? false;
		}
	}
}
