using System;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit;

/// <summary>
/// Receives the cloud session's callbacks and republishes them as connection events.
/// </summary>
public interface IRemoteAssistanceCloudStateTracker : IObservable<CloudConnectionEventData>, IRemoteAssistanceCloudSessionCallbacks
{
}
