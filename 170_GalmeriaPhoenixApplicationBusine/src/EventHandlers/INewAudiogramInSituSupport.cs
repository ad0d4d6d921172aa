/*
 * Exposes in-situ queries for new-audiogram events. One ShouldInSituBeDisplayed overload also
 * takes a fitting session id.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade.EventHandlers
{
    public interface INewAudiogramInSituSupport
    {
        bool ShouldInSituBeDisplayed(NewAudiogramAvailableEvent newAudiogramAvailableEvent);

        bool ShouldInSituBeDisplayed(NewAudiogramAvailableEvent newAudiogramAvailableEvent, string fittingSessionId);

        bool UseInSitu(string fittingSessionId);
    }
}
