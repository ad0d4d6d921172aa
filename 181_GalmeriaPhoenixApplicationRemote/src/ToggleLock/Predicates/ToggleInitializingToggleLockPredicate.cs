/*
 * Locks the remote-assistance toggle while the toggle itself is still Initializing or in
 * UIStateOff. The base class is parameterised with RemoteAssistanceToggleStateChangedEvent, the
 * toggle's own change event.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock.Predicates;

using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.Toggle;
using Galmeria.Phoenix.Composition;

[Export(typeof(IRemoteAssistanceToggleLockPredicate), IsSingleton = true)]
public class ToggleInitializingToggleLockPredicate : ToggleLockPredicateBase<RemoteAssistanceToggleStateChangedEvent>
{
   private readonly Lazy<IRemoteAssistanceToggle> remoteAssistanceToggle;

   [ImportingConstructor]
   public ToggleInitializingToggleLockPredicate(Lazy<IRemoteAssistanceToggle> remoteAssistanceToggle, Lazy<IEventAggregator> eventAggregator) : base(eventAggregator)
   {
      this.remoteAssistanceToggle = remoteAssistanceToggle;
   }

   /// <summary>
   /// Every other toggle state leaves this predicate unlocked; the toggle value is resolved lazily
   /// and read on each check.
   /// </summary>
   protected override bool IsLockedImpl => this.remoteAssistanceToggle.Value.State == RemoteAssistanceToggleState.Initializing
                                           || this.remoteAssistanceToggle.Value.State == RemoteAssistanceToggleState.UIStateOff;
}
