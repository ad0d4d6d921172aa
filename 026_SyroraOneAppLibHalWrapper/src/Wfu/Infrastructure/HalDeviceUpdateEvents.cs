/*
 * Exposes the device update manager's progress, status and error events as observables of this
 * library's info records. Each observable is built once in the constructor with FromEventPattern.
 * Subscribing attaches a handler to the manager event, disposing the subscription detaches it, and
 * no handler is attached before a subscription exists. Every event is mapped to its session id,
 * port, update token, state name as text and state entry time. Progress events add a percentage,
 * status events add a converted status, and error events add a composed message.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Syrora.MpHal.DeviceUpdateManager;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using MpHalDeviceUpdateEventArgs = Syrora.MpHal.DeviceUpdateManager.DeviceUpdateEventArgs;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure;

internal sealed class HalDeviceUpdateEvents : IHalDeviceUpdateEvents
{
    /// <summary>
    /// Source of all three events; it is only used inside the subscribe and unsubscribe lambdas.
    /// </summary>
    private readonly IDeviceUpdateManager _deviceUpdateManager;

    public IObservable<UpdateErrorInfo> UpdateErrorInfo { get; private set; }
    public IObservable<UpdateStatusInfo> UpdateStatus { get; private set; }
    public IObservable<UpdateProgressInfo> UpdateProgress { get; private set; }

    public HalDeviceUpdateEvents(IDeviceUpdateManager deviceUpdateManager)
    {
        _deviceUpdateManager = deviceUpdateManager;

        // These are cold observables, so each subscriber gets its own handler on the manager
        // event.
        UpdateErrorInfo = InitializeErrorObservable();
        UpdateStatus = InitializeStatusObservable();
        UpdateProgress = InitializeProgressObservable();
    }

    private IObservable<UpdateProgressInfo> InitializeProgressObservable()
    {
        // Percentage is 100 × CurrentStep / TotalSteps, rounded with Math.Round's default
        // round-half-to-even. Step 3 of 8 gives 37.5, which becomes 38, while 1 of 8 gives 12.5,
        // which becomes 12. Zero total steps is reported as 100 instead of dividing by zero. The
        // value is not clamped, so a current step above the total gives more than 100.
        return Observable
            .FromEventPattern<UpdateProgressChangedEventArgs>( h => _deviceUpdateManager.DeviceUpdateProgressChanged += h, h => _deviceUpdateManager.DeviceUpdateProgressChanged -= h )
            .Select( e => new UpdateProgressInfo( e.EventArgs.MediumSessionId,
                                                  e.EventArgs.Port,
                                                  e.EventArgs.UpdateToken,
                                                  e.EventArgs.UpdateStateName.ToString(),
                                                  e.EventArgs.UpdateStateEntryTime,
                                                  e.EventArgs.Progress.TotalSteps == 0 ? 100 : ( int )Math.Round( 100d * e.EventArgs.Progress.CurrentStep / e.EventArgs.Progress.TotalSteps ) ) );
    }

    /// <summary>
    /// The manager's status is converted with ToUpdateStatus, and the other fields are copied as in
    /// the progress mapping.
    /// </summary>
    private IObservable<UpdateStatusInfo> InitializeStatusObservable()
    {
        return Observable
            .FromEventPattern<UpdateStatusChangedEventArgs>( h => _deviceUpdateManager.DeviceUpdateStatusChanged += h, h => _deviceUpdateManager.DeviceUpdateStatusChanged -= h )
            .Select( e => new UpdateStatusInfo( e.EventArgs.MediumSessionId,
                                                e.EventArgs.Port,
                                                e.EventArgs.UpdateToken,
                                                e.EventArgs.UpdateStateName.ToString(),
                                                e.EventArgs.UpdateStateEntryTime,
                                                e.EventArgs.Status.ToUpdateStatus() ) );
    }

    /// <summary>
    /// Folds the error event's fields into one human-readable message while also keeping the key
    /// fields as separate values.
    /// </summary>
    private IObservable<UpdateErrorInfo> InitializeErrorObservable()
    {
        return Observable
              .FromEventPattern<UpdateErrorEventArgs>(
                                                      h => _deviceUpdateManager.DeviceUpdateError += h,
                                                      h => _deviceUpdateManager.DeviceUpdateError -= h )
              .Select( e =>
                       {
                           string     mediumSessionId = e.EventArgs.MediumSessionId;
                           string     port            = e.EventArgs.Port;
                           string     updateToken     = e.EventArgs.UpdateToken;
                           DeviceUpdateStateName updateStateName = e.EventArgs.UpdateStateName;
                           string updateState                    = updateStateName.ToString();
                           DateTime   stateEntryTime          = e.EventArgs.UpdateStateEntryTime;
                           // The error id's text is what goes into ErrorDetails. The manager's own
                           // ErrorDetails appear only inside the composed message.
                           string     error                   = e.EventArgs.ErrorId.ToString();
                           // The elapsed time is measured against DateTime.UtcNow when the event
                           // is mapped, not when it was raised. A null ErrorDetails is shown as
                           // "none".
                           string     message = $"ErrorId: {e.EventArgs.ErrorId}, Message: {e.EventArgs.InfoMessage}, " +
                                                $"BT details: {e.EventArgs.ErrorDetails ?? "none"}, Recoverable: {e.EventArgs.Recoverable}, " +
                                                $"LastState: {e.EventArgs.UpdateStateName}, Time from entering last state: {DateTime.UtcNow - e.EventArgs.UpdateStateEntryTime}";
                           // Recoverable is nullable and passed through unchanged, so null stays
                           // distinct from false.
                           bool? recoverable = e.EventArgs.Recoverable;
                           return new UpdateErrorInfo( MediumSessionId: mediumSessionId,
                                                       Port: port,
                                                       UpdateToken: updateToken,
                                                       UpdateStateName: updateState,
                                                       UpdateStateEntryTime: stateEntryTime,
                                                       ErrorMessage: message,
                                                       ErrorDetails: error,
                                                       Recoverable: recoverable );
                       } );
    }
}
