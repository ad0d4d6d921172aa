/*
 * Turns the detection manager's events into an observable stream. Detected mediums are pushed to
 * subscribers as MediumEvent values, while detection errors and status changes are only logged.
 */
using System.Reactive.Subjects;
using Syrora.MpHal.MediumDetectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.Medium.Events;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Medium;

public sealed class MediumMonitor : IMediumMonitor
{
    private readonly IAppLogger<MediumMonitor> _appLogger;
    /// <summary>
    /// A plain Subject keeps no history, so an observer gets only the mediums detected after it
    /// subscribes.
    /// </summary>
    private readonly Subject<MediumEvent> _mediumEventSubject = new();

    public MediumMonitor(
        IMediumDetectionManager mediumDetectionManager,
        IAppLogger<MediumMonitor> appLogger)
    {
        _appLogger = appLogger;

        // The handlers are attached in the constructor, so events are forwarded from construction
        // on. A medium detected while no observer is subscribed is dropped.
        mediumDetectionManager.DetectError += DetectError;
        mediumDetectionManager.DetectStatusChanged += DetectStatusChanged;
        mediumDetectionManager.MediumDetected += MediumDetected;
    }

    private void DetectError(object? sender, MediumDetectErrorEventArgs e)
    {
        _appLogger.Warning("DetectError: {ErrorId}-{Message}", e.ErrorId, e.Message);
    }

    private void DetectStatusChanged(object? sender, MediumDetectStatusChangedEventArgs e)
    {
        _appLogger.Information("MediumDetectionChanged: {Status}", e.Status);
    }

    private void MediumDetected(object? sender, MediumDetectedEventArgs e)
    {
        // The session id comes from the event args, not from any tracked session state.
        MediumEvent mediumEvent = new(e.SessionId, e.ProgrammingMedium.MediumProperties);
        _appLogger.Information("Medium detected");
        _mediumEventSubject.OnNext(mediumEvent);
    }

    public IDisposable Subscribe(IObserver<MediumEvent> observer) => _mediumEventSubject.Subscribe(observer);
}
