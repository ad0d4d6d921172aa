/*
 * Starts communication on every injected cloud channel for one session id and reports a single
 * success after all of them have started. Nothing runs until the returned observable is
 * subscribed, and each subscription starts the channels again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal sealed class OpenChannels(
    IEnumerable<ICloudCommunicationService> channels,
    IAppLogger<OpenChannels> logger)
    : IOpenChannels
{
    public Func<RemoteSessionId, IObservable<OperationResult<SessionError, Unit>>> CreateObservable(
        IObservable<Unit> disposeStream) =>
        remoteSessionId => Observable
            .FromAsync(async () =>
            {
                logger.LogOperationStarted();
                await StartAllChannels(remoteSessionId)();
                logger.LogOperationEnded();
            })
            .Select(_ => OperationResult<SessionError, Unit>.Success(Unit.Default));

    /// <summary>
    /// Task.WhenAll runs the channels concurrently and completes at once when there are none. Any
    /// faulted channel turns the stream into an exception instead of a SessionError.
    /// </summary>
    private Func<Task> StartAllChannels(RemoteSessionId sid) => () => Task.WhenAll(
        channels.Select(channel => channel.StartCommunication(sid)));
}
