/*
 * Event whose only data is the fitting session id it concerns.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Application.ApplicationCore;

    public class IsCrosSelectedChangedEvent : PhoenixEvent<IsCrosSelectedChangedEvent>
    {
        public string FittingSessionId { get; set; }
    }
}
