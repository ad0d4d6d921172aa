/*
 * Decides the remote-assistance toggle lock from the current organizer step. The base type is
 * given the event aggregator and typed on NavigationChangedEvent, and this class supplies only the
 * lock test.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock.Predicates;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;
using System;

namespace Galmeria.Phoenix
{
    [Export(new[] { typeof(IRemoteAssistanceToggleLockPredicate) }, IsSingleton = false)]
    public class NavigationStepTogglePredicate : ToggleLockPredicateBase<NavigationChangedEvent>
    {
        private readonly Lazy<INavigationControl> navigationControl;

        [ImportingConstructor]
        public NavigationStepTogglePredicate(Lazy<IEventAggregator> eventAggregator,
            Lazy<INavigationControl> navigationControl)
            : base(eventAggregator)
        {
            this.navigationControl = navigationControl;
        }

        // The control resolves lazily on first read, not at construction, and locks on every step
        // except "FittingStep".
        protected override bool IsLockedImpl => this.navigationControl.Value.OrganizerStep != "FittingStep";
    }
}
