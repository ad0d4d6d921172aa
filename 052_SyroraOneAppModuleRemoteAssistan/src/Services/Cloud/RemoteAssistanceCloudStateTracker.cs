/*
 * Relays cloud session callbacks to observers as one stream of CloudConnectionEventData. Each
 * callback converts its argument with a ToModel extension, tagging it with the remote assistance
 * id, and pushes the result through a plain subject.
 */
using System;
using System.Reactive.Subjects;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.StateExtensions;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Cloud;

public class RemoteAssistanceCloudStateTracker : IRemoteAssistanceCloudStateTracker
{
    /// <summary>
    /// A plain Subject keeps no history, so an observer sees only events raised after it
    /// subscribes.
    /// </summary>
    private readonly Subject<CloudConnectionEventData> _cloudStateSubject = new();

    /// <summary>
    /// Disposing the returned handle detaches the observer from the subject.
    /// </summary>
    public IDisposable Subscribe(IObserver<CloudConnectionEventData> observer)
    {
        return _cloudStateSubject.Subscribe(observer);
    }

    public void ConnectCompleted(string remoteAssistanceId, RemoteAssistanceConnectInfo connectCompleteInfo)
    {
        _cloudStateSubject.OnNext(connectCompleteInfo.ToModel(remoteAssistanceId));
    }

    public void ConnectionStateChanged(string remoteAssistanceId, RemoteAssistanceConnectionInfo connectionStatus)
    {
        _cloudStateSubject.OnNext(connectionStatus.ToModel(remoteAssistanceId));
    }

    public void NegotiatedVersionChanged(string remoteAssistanceId, RemoteAssistanceNegotiatedVersion negotiatedVersion)
    {
        _cloudStateSubject.OnNext(negotiatedVersion.ToModel(remoteAssistanceId));
    }

    public void MessageSendRespondedWithError(string remoteAssistanceId, SendMessageResponseErrorType errorType)
    {
        _cloudStateSubject.OnNext(errorType.ToModel(remoteAssistanceId));
    }
}
