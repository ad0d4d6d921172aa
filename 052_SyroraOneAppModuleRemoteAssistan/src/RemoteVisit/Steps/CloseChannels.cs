/*
 * Stops every registered cloud communication channel as one step and reports success or a
 * CloseChannelsFailed result through an observable. Observable.FromAsync defers the work, so
 * nothing runs until subscription, and each new subscription stops the channels again.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal class CloseChannels : ICloseChannels
{
    private readonly IEnumerable<ICloudCommunicationService> _channels;
    private readonly IAppLogger<CloseChannels> _logger;

    public CloseChannels(IEnumerable<ICloudCommunicationService> channels, IAppLogger<CloseChannels> logger)
    {
        _channels = channels;
        _logger = logger;
    }

    public IObservable<OperationResult<SessionError, Unit>> CreateObservable(IObservable<Unit> disposeStream) =>
        Observable.FromAsync(async () =>
                  {
                      _logger.LogOperationStarted();
                      await StopAllChannels();
                      _logger.LogOperationEnded();
                  })
                  .Select(_ => OperationResult<SessionError, Unit>.Success(Unit.Default))
                  .Catch<OperationResult<SessionError, Unit>, Exception>(ex =>
                   {
                       _logger.LogOperationFailed(ex);
                       return Observable.Return(
                           OperationResult<SessionError, Unit>.Error(SessionError.CloseChannelsFailed));
                   });

    /// <summary>
    /// Task.WhenAll starts StopCommunication on all channels at once and completes when every one
    /// has finished; with no channels it completes at once, which gives success. If any call
    /// faults, awaiting it rethrows and the Catch above maps it to the error result.
    /// </summary>
    private Task StopAllChannels() => Task.WhenAll(_channels.Select(channel => channel.StopCommunication()));
}
