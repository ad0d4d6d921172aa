/*
 * Emits a shared NetworkDisconnectedMessage while the internet is unreachable and null while it is
 * reachable, starting from the current state for each subscriber.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;

namespace Syrora.OneApp.Lib.Networking.Tools.NetworkStateProvider;

public sealed class NetworkDisconnectedMessageSource : IAppMessageSource<NetworkDisconnectedMessage>
{
    private readonly INetworkStateProvider _networkStateProvider;
    private readonly NetworkDisconnectedMessage _message = new();
    public NetworkDisconnectedMessageSource(INetworkStateProvider networkStateProvider)
    {
        _networkStateProvider = networkStateProvider;
    }
    public IDisposable Subscribe(IObserver<NetworkDisconnectedMessage> observer)
    {
        // The current state is prepended so a new subscriber gets a value at once; when the
        // provider's stream also starts with the current state, DistinctUntilChanged drops the
        // duplicate.
        return _networkStateProvider
            .InternetConnectionChanged
            .StartWith(_networkStateProvider.IsInternetReachable)
            .Select(x => x ? (NetworkDisconnectedMessage?)null : _message)
            .DistinctUntilChanged()
            .Subscribe(observer);
    }
}
