using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class QuestionnaireChangedEvent : PhoenixEvent<QuestionnaireChangedEvent>
  {
    public string FittingSessionId { get; set; }

    /// <summary>
    /// Setting the questionnaire element id this event was fired for.
    /// Empty string means: this Event was fired out of the questionnaire, otherwise not.
    /// </summary>
    public string QuestionnaireElementId { get; set; }
  }
}
