/*
 * Event payload carrying the newly activated view, its name and an application-state string array.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI;

public class AfterNewViewActivated : PhoenixEvent<AfterNewViewActivated>
{
	public string ViewName { get; set; }

	public string[] ApplicationState { get; set; }

	public IView View { get; set; }
}
