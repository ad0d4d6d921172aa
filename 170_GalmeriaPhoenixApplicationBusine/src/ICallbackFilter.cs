using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Lets a receiver suppress local raising of an event type. A true result means it is not
    /// propagated.
    /// </summary>
    public interface ICallbackFilter
    {
        /// <summary>
        /// Use to avoid unnecessary local events.
        /// </summary>
        bool ShouldStopPropagation<TEvent>() where TEvent : PhoenixEvent<TEvent>;
    }
}
