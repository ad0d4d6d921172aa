/*
 * Carries the three optional async callbacks a consumer gives the consent flow. Each may be null,
 * and WfuToggleConsent passes none of them.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.WFU.Core.Consent
{
    public class ConsentHandlers
    {
        public ConsentHandlers(
            Func<Task>? onGranted = null,
            Func<Task>? onGoBack = null,
            Func<Task>? onAbandonRequested = null)
        {
            OnGranted = onGranted;
            OnGoBack = onGoBack;
            OnAbandonRequested = onAbandonRequested;
        }

        public Func<Task>? OnGranted { get; }
        public Func<Task>? OnAbandonRequested { get; }
        public Func<Task>? OnGoBack { get; }
    }
}
