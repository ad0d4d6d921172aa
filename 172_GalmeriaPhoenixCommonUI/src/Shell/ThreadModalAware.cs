/*
 * Passes handler subscriptions straight through to WPF's ComponentDispatcher EnterThreadModal and
 * LeaveThreadModal events, letting callers react when a modal loop starts or ends without
 * depending on the static API. Unsubscribing needs the same delegate that was subscribed.
 */
using System;
using System.Windows.Interop;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    [Export(typeof(IThreadModalAware), IsSingleton = true)]
    public sealed class ThreadModalAware : IThreadModalAware
    {
        public void SubscribeToEnterThreadModal(EventHandler handler)
        {
            ComponentDispatcher.EnterThreadModal += handler;
        }
        public void SubscribeToLeaveThreadModal(EventHandler handler)
        {
            ComponentDispatcher.LeaveThreadModal += handler;
        }
        public void UnsubscribeFromEnterThreadModal(EventHandler handler)
        {
            ComponentDispatcher.EnterThreadModal -= handler;
        }
        public void UnsubscribeFromLeaveThreadModal(EventHandler handler)
        {
            ComponentDispatcher.LeaveThreadModal -= handler;
        }
    }
}
