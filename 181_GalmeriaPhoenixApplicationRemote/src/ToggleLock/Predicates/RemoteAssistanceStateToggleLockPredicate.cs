/*
 * Locks the remote-assistance toggle while a visit is active, as reported by the status service.
 * The base class is parameterised with RemoteAssistanceStateChangedEvent, which the controller
 * module publishes after every state change.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock.Predicates;

using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.Toggle;
using Galmeria.Phoenix.Composition;

[Export(typeof(IRemoteAssistanceToggleLockPredicate))]
public class RemoteAssistanceStateToggleLockPredicate : ToggleLockPredicateBase<RemoteAssistanceStateChangedEvent>
{
   private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;

   [ImportingConstructor]
   public RemoteAssistanceStateToggleLockPredicate(Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus, Lazy<IEventAggregator> eventAggregator) : base(eventAggregator)
   {
      this.remoteAssistanceStatus = remoteAssistanceStatus;
   }

   /// <summary>
   /// Reads the status lazily on each check, so the result follows the controller's current state.
   /// </summary>
   protected override bool IsLockedImpl => remoteAssistanceStatus.Value.IsVisitStarted;
}
