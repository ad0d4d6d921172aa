/*
 * Turns HCP connection-status events into a show/clear signal for the HCP-disconnected app
 * message. Start subscribes to the status tracker on the task pool. It reduces each event to a
 * disconnected flag and pushes flag changes into a shared subject. Each Subscribe call builds its
 * own chain from that subject, mapping true to a new message and false to null. The subject is a
 * plain Subject and replays nothing, so a subscriber sees only changes raised after it subscribes.
 * Dispose stops tracking and pushes one final false.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.AudiologistConnectionStatus;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.AppMessages.HcpLostConnection;

/// <summary>
/// Raises the clinician-lost-connection notice from tracker events, and clears it when disposed;
/// started with the app's other start services.
/// </summary>
public class
    HcpNetworkDisconnectedMessageSourceManager : IAppMessageSource<HcpNetworkDisconnectedMessage>,
                                                 IHcpNetworkDisconnectedMessageManager,
                                                 IAppStartService
{
    /// <summary>
    /// Shared hand-off point between the tracker pipeline built in Start and every observer
    /// attached through Subscribe.
    /// </summary>
    private readonly ISubject<bool> _hcpNetworkDisconnectedSubject = new Subject<bool>();

    private readonly ICloudCommunicationTracker<AudiologistConnectionEventData> _hcpConnectionStatusTracker;
    /// <summary>
    /// Set only by Start; while it is null, Dispose has no subscription to end but still emits
    /// false.
    /// </summary>
    private IDisposable? _hcpTracker;

    public HcpNetworkDisconnectedMessageSourceManager(
        ICloudCommunicationTracker<AudiologistConnectionEventData> hcpConnectionStatusTracker)
    {
        _hcpConnectionStatusTracker = hcpConnectionStatusTracker;
    }

    public IDisposable Subscribe(IObserver<HcpNetworkDisconnectedMessage> observer)
    {
        // Null stands for "no notice". DistinctUntilChanged drops a repeated null, and compares
        // two messages by the AppMessage equality defined through EqualityComponents.
        return _hcpNetworkDisconnectedSubject.Select(x => x ? new HcpNetworkDisconnectedMessage() : null)
                                             .DistinctUntilChanged()
                                             .Subscribe(observer);
    }

    public void Start()
    {
        // The Disconnecting, Disconnected and Reconnecting statuses all count as lost (true). Any
        // other status type counts as false. DistinctUntilChanged then forwards only flips, so
        // Disconnecting followed by Reconnecting sends a single true.
        _hcpTracker =
            _hcpConnectionStatusTracker.ObserveOn(RxApp.TaskpoolScheduler)
                                       .Select(status => status switch
                                                         {
                                                             AudiologistDisconnecting _ => true,
                                                             AudiologistDisconnected _ => true,
                                                             AudiologistReconnecting _ => true,
                                                             _ => false
                                                         })
                                       .DistinctUntilChanged()
                                       .Subscribe(_hcpNetworkDisconnectedSubject.OnNext);
    }

    public void Dispose()
    {
        _hcpTracker?.Dispose();

        // Each current subscriber maps this false to null, clearing the notice. The subject is not
        // completed, so those subscriptions stay attached.
        _hcpNetworkDisconnectedSubject.OnNext(false);
    }
}
