/*
 * Event payload naming the current market; the parameterless constructor leaves CurrentMarket null
 * until a publisher sets it.
 */
namespace Galmeria.Phoenix.CommonUI.Core
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class UiMarketChangedEvent : PhoenixEvent<UiMarketChangedEvent>
    {
        public string CurrentMarket { get; set; }

        public UiMarketChangedEvent()
        {
        }

        public UiMarketChangedEvent(string currentMarket)
        {
            this.CurrentMarket = currentMarket;
        }
    }
}
