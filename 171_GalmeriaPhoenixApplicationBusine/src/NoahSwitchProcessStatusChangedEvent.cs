/*
 * Self-typed PhoenixEvent with two independent flags telling whether a client switch and a module
 * switch are requested.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class NoahSwitchProcessStatusChangedEvent : PhoenixEvent<NoahSwitchProcessStatusChangedEvent>
  {
    public bool IsClientSwitchRequested { get; set; }

    public bool IsModuleSwitchRequested { get; set; }
  }
}
