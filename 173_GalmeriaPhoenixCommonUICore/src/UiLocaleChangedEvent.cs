/*
 * Event payload carrying the locale ids before and after a change; the constructor takes the
 * previous id first, then the current one.
 */
namespace Galmeria.Phoenix.CommonUI.Core
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class UiLocaleChangedEvent : PhoenixEvent<UiLocaleChangedEvent>
    {
        public string CurrentLocale { get; set; }
        public string PreviousLocale { get; set; }

        public UiLocaleChangedEvent()
        {
        }

        public UiLocaleChangedEvent(string previousLocaleId, string currentLocaleId)
        {
            this.PreviousLocale = previousLocaleId;
            this.CurrentLocale = currentLocaleId;
        }
    }
}
