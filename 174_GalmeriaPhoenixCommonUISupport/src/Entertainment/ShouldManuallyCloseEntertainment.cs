/*
 * Close condition that changes only when code sets its two properties, each raising its own event;
 * Evaluate and Cleanup have empty bodies.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Entertainment
{
    [Export(new[] { typeof(ShouldManuallyCloseEntertainment) }, IsSingleton = false)]
    public sealed class ShouldManuallyCloseEntertainment : IShouldClose
    {
        private bool shouldClose;
        private bool useWaitIndicator;

        [ImportingConstructor]
        public ShouldManuallyCloseEntertainment()
        {
        }

        public event EventHandler ShouldCloseChanged;
        public event EventHandler UseWaitIndicatorChanged;

        public bool ShouldClose
        {
            get => shouldClose;
            set
            {
                // Setting the current value again raises no event, so listeners such as the
                // entertainment view model react only to real changes.
                if (value != shouldClose)
                {
                    shouldClose = value;
                    ShouldCloseChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool UseWaitIndicator
        {
            get => useWaitIndicator;
            set
            {
                // Same change check as ShouldClose, so toggling to the current value does not show
                // or dispose an indicator twice.
                if (value != useWaitIndicator)
                {
                    useWaitIndicator = value;
                    UseWaitIndicatorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void Evaluate()
        {
        }

        public void Cleanup()
        {
        }

        // Factory delegate for getting instances of this export, which is not a singleton.
        [ImportingFactory]
        public delegate ShouldManuallyCloseEntertainment Factory();
    }
}
