/*
 * Event carrying the previous and current language names whose pruning of dead subscriptions runs
 * only once there are 10000 or more subscriptions.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public class ApplicationLanguageChangedEvent : PhoenixEvent<ApplicationLanguageChangedEvent>
    {
        public string PreviousLanguage { get; set; }
        public string CurrentLanguage { get; set; }

        public override bool TryToPrune()
        {
            // Below 10000 subscriptions it returns false without pruning, and each publish calls
            // this first.
            if (Subscriptions.Count < 10000)
            {
                return false;
            }
            return base.TryToPrune();
        }
    }
}
