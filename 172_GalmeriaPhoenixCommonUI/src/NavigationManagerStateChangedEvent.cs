/*
 * Event payload naming the elements whose blocked state flipped, with their new state.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
	public class NavigationManagerStateChangedEvent : PhoenixEvent<NavigationManagerStateChangedEvent>
	{
		public string[] ElementNames { get; set; }

		public bool IsBlocked { get; set; }
	}
}
