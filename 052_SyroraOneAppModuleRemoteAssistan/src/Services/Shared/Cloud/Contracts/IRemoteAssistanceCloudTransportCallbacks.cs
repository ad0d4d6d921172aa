using System;
using FS = Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;

/// <summary>
/// The transport callbacks of the channel that carries <typeparamref name="TEventData"/> events.
/// </summary>
public interface IRemoteAssistanceCloudTransportCallbacks<TEventData> : FS.IRemoteAssistanceCloudTransportCallbacks
{
}

/// <summary>
/// The events received on one channel.
/// </summary>
public interface ICloudCommunicationTracker<out TEventData> : IObservable<TEventData>
{
}
