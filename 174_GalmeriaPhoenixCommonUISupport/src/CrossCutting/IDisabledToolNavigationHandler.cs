/*
 * Registers, for each event type, the views to react on, a condition and a state to navigate to;
 * Unsubscribe takes the event type, views and state but no condition. TEvent must derive from
 * PhoenixEvent of itself and must have a parameterless constructor.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting
{
    public interface IDisabledToolNavigationHandler
    {
        void Subscribe<TEvent>(
            string[] viewsToReactOn, 
            Func<bool> condition, 
            string stateToNavigate) 
            where TEvent : PhoenixEvent<TEvent>, new();

        void Unsubscribe<TEvent>(
            string[] viewsToReactOn, 
            string stateToNavigate) 
            where TEvent : PhoenixEvent<TEvent>, new();
    }
}
