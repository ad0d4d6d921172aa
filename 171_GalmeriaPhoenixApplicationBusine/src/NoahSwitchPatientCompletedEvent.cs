/*
 * Self-typed PhoenixEvent with one flag telling whether the switch should continue.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class NoahSwitchPatientCompletedEvent : PhoenixEvent<NoahSwitchPatientCompletedEvent>
{
    public bool ContinueWithSwitch { get; set; }
}
