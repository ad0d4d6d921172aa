/*
 * Runs one medium detection for the current session and waits for the first medium the monitor
 * reports. It gives up and returns null after two seconds or when the caller cancels.
 */
using System.Reactive.Linq;
using Syrora.MpHal.MediumDetectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.Medium.Events;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Medium;

public sealed class MediumProvider : IMediumProvider
{
    private readonly IMediumDetectionManager _mediumDetectionManager;
    private readonly IMediumMonitor _mediumMonitor;
    private readonly IAppLogger<MediumProvider> _logger;
    private readonly ISessionStateTracker _sessionStateTracker;

    public MediumProvider(IMediumDetectionManager mediumDetectionManager,
        IMediumMonitor mediumMonitor, ISessionStateTracker sessionStateTracker,
        IAppLogger<MediumProvider> logger)
    {
        _mediumDetectionManager = mediumDetectionManager;
        _mediumMonitor = mediumMonitor;
        _sessionStateTracker = sessionStateTracker;
        _logger = logger;
    }

    public async Task<MediumEvent?> DetectMediumAsync(string mediumName, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        var tcs = new TaskCompletionSource<MediumEvent?>();

        // The two-second timer starts here, before detection is requested, so the time the
        // detection call itself takes counts against it.
        using var linkedToken = CancellationTokenSource
            .CreateLinkedTokenSource(cancellationToken,
                new CancellationTokenSource(TimeSpan.FromSeconds(2)).Token);

        // Cancelling the task makes the await below throw an OperationCanceledException, which the
        // catch turns into a null result.
        linkedToken.Token.Register(() => tcs.TrySetCanceled());

        // The subscription is made before detection starts, so a medium reported during the call
        // is not missed. The first event wins and later ones are ignored, whatever medium name or
        // session they carry.
        using var _ = _mediumMonitor.Subscribe(medium => { tcs.TrySetResult(medium); });

        try
        {
            await _mediumDetectionManager.DetectMediumsAsync(_sessionStateTracker.CurrentState.SessionId,
                DetectionScanMethod.MfD, [mediumName]);
            // This check is inside the try, so a caller cancellation noticed here also ends in
            // null rather than an exception.
            cancellationToken.ThrowIfCancellationRequested();
            return await tcs.Task;
        }
        catch (OperationCanceledException)
        {
            _logger.Warning("Medium was not detected.");
        }

        return null;
    }
}
