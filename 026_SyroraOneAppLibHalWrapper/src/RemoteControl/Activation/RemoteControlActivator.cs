/*
 * Sends the activate-remote-control command while started, each time the left or right hearing
 * instrument becomes ready. Start subscribes to the session state tracker once. Stop disposes that
 * subscription. Each change in the readiness pair where at least one side is ready runs the
 * command. A non-success result is turned into an exception, so a readiness change gets at most
 * three attempts.
 */
using System.Reactive.Linq;

using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation;

public sealed class RemoteControlActivator : IRemoteControlWorker
{
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IHiCommandExecutor _commandExecutor;

    private readonly IAppLogger<RemoteControlActivator> _logger;

    /// <summary>
    /// Null while stopped; non-null once Start has subscribed.
    /// </summary>
    private IDisposable? _activationSubscription;

    public RemoteControlActivator(
        ISessionStateTracker sessionStateTracker,
        IHiCommandExecutor commandExecutor,
        IAppLogger<RemoteControlActivator> logger)
    {
        _sessionStateTracker = sessionStateTracker;
        _commandExecutor = commandExecutor;
        _logger = logger;
    }

    public void Start()
    {
        _logger.Debug("Started");

        // Because of ??=, calling Start again keeps the existing subscription and does not add a
        // second one.
        _activationSubscription ??= SubscribeRemoteControlActivation();
    }

    public void Stop()
    {
        _logger.Debug("Stopped");

        _activationSubscription?.Dispose();
        // Clearing the field lets the next Start subscribe again; otherwise ??= would keep the
        // disposed subscription.
        _activationSubscription = null;
    }

    private IDisposable SubscribeRemoteControlActivation()
    {
        // FromAsync is cold, so each subscription, including each retry, runs the command again.
        var commandResultStream = Observable
                                  .FromAsync(() => _commandExecutor
                                                       .ExecuteStateChangingCommand<IActivateRemoteControlCommand>())
                                  .Do(ThrowOnFailedExecution)
                                  .Retry(3);

        // DistinctUntilChanged sends the command only when the readiness pair changes, for example
        // from (false, true) to (true, true). An error after the last attempt is logged and the
        // subscription keeps listening for later readiness changes.
        return _sessionStateTracker
               .Select(s => (s.LeftConnectionStatus.IsReadyToActivate(), s.RightConnectionStatus.IsReadyToActivate()))
               .DistinctUntilChanged()
               .Where(readyToActivate => readyToActivate is { Item1: true } or { Item2: true })
               .SelectMany(_ => commandResultStream.Catch<CommandResult, Exception>(e =>
               {
                   _logger.LogOperationFailed("Could not activate remote control", e);
                   return Observable.Empty<CommandResult>();
               }))
               .Subscribe(
                   _ => { }, e =>
                   {
                       // Reached only when an error gets past the inner Catch, for example one
                       // raised by the tracker itself; the subscription ends after it.
                       _logger.LogOperationFailed("Could not activate remote control", e);
                   });
    }

    private static void ThrowOnFailedExecution(CommandResult result)
    {
        if (result.ResultType is not ResultType.Success)
        {
            var message = $"Failed to activated remote control with result type: {result.ResultType}";
            // Uses the result's own exception when there is one; otherwise it builds one that
            // names the result type. Throwing here triggers Retry.
            var exception = result.Exception ?? new(message);
            throw exception;
        }
    }
}
