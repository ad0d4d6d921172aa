using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.InternalFramework.DateTime;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.RepetitiveDisconnections;

/// <summary>
/// Each change of the merged streaming state (the state before it and the new one) that the caller's filter accepts
/// is a disconnection at the time it happens; once the app's rule is met (DisconnectsCount disconnections within
/// DisconnectsTimeFrameInSeconds) the caller gets their times and counting starts again.
/// </summary>
internal sealed class RepetitiveDisconnectionsSubscriber : IRepetitiveDisconnectionsSubscriber
{
    private readonly IStreamingStateTracker _streamingStateTracker;
    private readonly IAppConfiguration _appConfiguration;
    private readonly IDateTimeProvider _dateTimeProvider;

    public RepetitiveDisconnectionsSubscriber(IStreamingStateTracker streamingStateTracker, IAppConfiguration appConfiguration,
        IDateTimeProvider dateTimeProvider)
    {
        _streamingStateTracker = streamingStateTracker;
        _appConfiguration = appConfiguration;
        _dateTimeProvider = dateTimeProvider;
    }

    public IDisposable Subscribe(
        Func<(StreamingStateMergedModel previousMergedState, StreamingStateMergedModel ruleMergedState), bool> filter,
        Func<List<DateTimeOffset>, Task> onRepetitiveDisconnectionDetected)
    {
        var disconnections = new List<DateTimeOffset>();
        return _streamingStateTracker.StreamingStateChangedObservable
            .Scan((previousMergedState: (StreamingStateMergedModel)null, ruleMergedState: (StreamingStateMergedModel)null),
                (states, state) => (states.ruleMergedState, state))
            .Where(filter)
            .Select(_ => CountDisconnection(disconnections, _dateTimeProvider.GetOffsetCurrentUtc()))
            .Where(detected => detected != null)
            .Select(detected => Observable.FromAsync(() => onRepetitiveDisconnectionDetected(detected)))
            .Concat()
            .Subscribe();
    }

    /// <summary>
    /// Adds the disconnection to those within the time frame before it; gives them all once there are enough.
    /// </summary>
    private List<DateTimeOffset> CountDisconnection(List<DateTimeOffset> disconnections, DateTimeOffset time)
    {
        var timeFrame = TimeSpan.FromSeconds(_appConfiguration.DisconnectsTimeFrameInSeconds);
        disconnections.RemoveAll(disconnection => time - disconnection > timeFrame);
        disconnections.Add(time);
        if (disconnections.Count < _appConfiguration.DisconnectsCount)
        {
            return null;
        }

        var detected = disconnections.ToList();
        disconnections.Clear();
        return detected;
    }
}
