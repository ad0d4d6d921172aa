/*
 * Event payload naming the current customer; the parameterless constructor leaves CurrentCustomer
 * null until a publisher sets it.
 */
namespace Galmeria.Phoenix.CommonUI.Core
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class UiCustomerChangedEvent : PhoenixEvent<UiCustomerChangedEvent>
    {
        public string CurrentCustomer { get; set; }

        public UiCustomerChangedEvent()
        {
        }

        public UiCustomerChangedEvent(string currentCustomer)
        {
            this.CurrentCustomer = currentCustomer;
        }
    }
}
