/*
 * Registers a condition for an event type TEvent with a Func<TEvent, bool> filter. TEvent must
 * derive from PhoenixEvent<TEvent> and have a parameterless constructor.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade.Conditions.Common
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;

    public interface IConditionInvalidatingEventHandler
    {
        void RegisterInvalidateOn<TEvent>(ConditionBase condition, Func<TEvent, bool> filter)
            where TEvent : PhoenixEvent<TEvent>, new();
    }
}
