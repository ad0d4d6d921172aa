/*
 * Shows and closes two coachmark slots, an initial window and a callout, whose controls are looked
 * up by id in a lazily resolved registry. InitializeInitialWindow and InitializeCallout must run
 * first. Each stores the registered control for its id or throws if the id is unknown. Showing one
 * slot first closes the other. It then looks up the request's target id in the registry and shows
 * only when that target is visible. Every show and close throws while its slot is still unset.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    [Export(typeof(ICoachmarkCenter), IsSingleton = true)]
    public class CoachmarkCenter : ICoachmarkCenter
    {
        /// <summary>
        /// Lazy, so the registry is resolved on first use rather than when this singleton is
        /// constructed.
        /// </summary>
        private readonly Lazy<ICoachmarkRegistry> coachmarkRegistry;
        /// <summary>
        /// Null until the matching Initialize method succeeds; ThrowIfControlIsNotInitialized
        /// guards both fields.
        /// </summary>
        private ICoachmarkControl calloutControl;
        private ICoachmarkControl initialWindowControl;

        [ImportingConstructor]
        public CoachmarkCenter(Lazy<ICoachmarkRegistry> coachmarkRegistry)
        {
            this.coachmarkRegistry = coachmarkRegistry;
        }

        public void InitializeInitialWindow(string initialWindowId)
        {
            initialWindowControl = InitializeInternal(initialWindowId);
        }

        public void InitializeCallout(string calloutId)
        {
            calloutControl = InitializeInternal(calloutId);
        }

        private ICoachmarkControl InitializeInternal(string coachmarkId)
        {
            // An unknown id throws instead of yielding null, so a failed call leaves the slot's
            // previous value in place.
            if (coachmarkRegistry.Value.TryGetCoachmark(coachmarkId, out var coachmarkControl))
            {
                return coachmarkControl;
            }

            throw new InvalidOperationException($"Coachmark: {coachmarkId} is not registered. Verify that coachmark with attached property \"{CoachmarkExtensions.CoachmarkIdProperty.Name}\" exists.");
        }

        public bool TryShowInitialWindow(ICoachmarkRequest coachmarkRequest)
        {
            // This throws if the callout was never initialized, even though only the initial
            // window is being shown.
            CloseCallout();
            return TryShowInternal(coachmarkRequest, initialWindowControl);
        }

        public bool TryShowCallout(ICoachmarkRequest coachmarkRequest)
        {
            // Same as above: an uninitialized initial window makes showing the callout throw.
            CloseInitialWindow();
            return TryShowInternal(coachmarkRequest, calloutControl);
        }

        public void CloseInitialWindow()
        {
            CloseInternal(initialWindowControl);
        }

        public void CloseCallout()
        {
            CloseInternal(calloutControl);
        }

        private bool TryShowInternal(ICoachmarkRequest coachmarkRequest, ICoachmarkControl coachmarkControl)
        {
            ThrowIfControlIsNotInitialized(coachmarkControl);

            // An unregistered target id throws, while a registered but invisible target returns
            // false without showing anything.
            if (coachmarkRegistry.Value.TryGetCoachmarkTarget(coachmarkRequest.Data.TargetId, out var coachmarkTargetControl))
            {
                if (coachmarkTargetControl.IsVisible)
                {
                    coachmarkControl.Show(coachmarkRequest, coachmarkTargetControl);
                    return true;
                }
                return false;
            }

            throw new InvalidOperationException($"CoachmarkTarget: {coachmarkRequest.Data.TargetId} of UIElement type is not registered. Verify that it has attached property \"{CoachmarkExtensions.CoachmarkTargetIdProperty.Name}\"");
        }

        private void CloseInternal(ICoachmarkControl coachmarkControl)
        {
            ThrowIfControlIsNotInitialized(coachmarkControl);
            coachmarkControl.Close();
        }

        private void ThrowIfControlIsNotInitialized(ICoachmarkControl coachmarkControl)
        {
            if (coachmarkControl == null)
            {
                throw new InvalidOperationException("Coachmark is not initialized. InitializeInitialWindow and InitializeCallout methods shall be invoked first.");
            }
        }
    }
}
