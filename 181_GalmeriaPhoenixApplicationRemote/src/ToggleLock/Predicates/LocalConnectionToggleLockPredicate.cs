/*
 * Lock predicate that reports the toggle as locked whenever the local connection flow monitor says
 * remote assistance is blocked. RemoteAssistanceToggleLock collects it as one of its
 * IRemoteAssistanceToggleLockPredicate imports, and the event type argument is passed to the base
 * class.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.LocalConnectionFlowMonitor;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock.Predicates;

[Export(typeof(IRemoteAssistanceToggleLockPredicate), IsSingleton = false)]
public class LocalConnectionToggleLockPredicate:ToggleLockPredicateBase<RemoteAssistanceBlockedChangedEvent>
{
    private readonly Lazy<IRemoteAssistanceLocalConnectionFlowMonitor> localConnectionProcessMonitor;

    [ImportingConstructor]
    public LocalConnectionToggleLockPredicate(Lazy<IEventAggregator> eventAggregator, 
        Lazy<IRemoteAssistanceLocalConnectionFlowMonitor> localConnectionProcessMonitor)
     :base(eventAggregator)
    {
        this.localConnectionProcessMonitor = localConnectionProcessMonitor;
    }

    /// <summary>
    /// Read from the monitor on every access, so this class stores no lock state of its own.
    /// </summary>
    protected override bool IsLockedImpl => localConnectionProcessMonitor.Value.IsRemoteAssistanceBlocked;
}
