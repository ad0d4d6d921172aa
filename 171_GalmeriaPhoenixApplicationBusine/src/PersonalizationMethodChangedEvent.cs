/*
 * Self-typed PhoenixEvent pairing a fitting session id with the PersonalizationMethod that is now
 * selected.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class PersonalizationMethodChangedEvent : PhoenixEvent<PersonalizationMethodChangedEvent>
  {
    public string FittingSessionId { get; set; }
    public PersonalizationMethod SelectedPersonalizationMethod { get; set; }
  }
}
