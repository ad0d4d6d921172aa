/*
 * Event payload telling whether any dialog or banner is open.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI;

public class DialogsAndBannersStateChangedEvent : PhoenixEvent<DialogsAndBannersStateChangedEvent>
{
	public bool IsAnyOpen { get; set; }
}
