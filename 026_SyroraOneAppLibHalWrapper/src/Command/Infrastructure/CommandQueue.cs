/*
 * Runs wrapped commands on a background loop fed by an unbounded channel; Enqueue only writes, and
 * callers await the wrapper's completion source. Each loop pass drains consecutive bundleable
 * commands and runs them concurrently, then runs the first non-bundleable one alone, so order
 * holds across batches. Every execution is timed and logged, and its outcome is written to the
 * wrapper as completed or failed. Disposal cancels the loop and completes still-queued commands as
 * cancelled.
 */
using System.Reactive.Disposables;
using System.Threading.Channels;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;

internal sealed class CommandQueue : ICommandQueue, IAsyncDisposable
{
    /// <summary>
    /// Unbounded, so writes never wait for space; items are read in the order written.
    /// </summary>
    private readonly Channel<HalCommandWrapper> _commandProcessingChannel;
    /// <summary>
    /// Cancelled by DisposeAsync; stops the loop and turns commands read afterwards into
    /// cancellations.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly IAppLogger<CommandQueue> _appLogger;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    public CommandQueue(IAppLogger<CommandQueue> logger, IPerformanceMeasurementService performanceMeasurementService)
    {
        _appLogger = logger;
        _performanceMeasurementService = performanceMeasurementService;
        _commandProcessingChannel = Channel.CreateUnbounded<HalCommandWrapper>();
        _cancellationTokenSource = new();

        // Started here, so the queue consumes commands from construction on; the returned task is
        // discarded.
        _ = Task.Run(ProcessCommandsLoopAsync);
    }

    public async Task Enqueue(HalCommandWrapper wrappedCommand)
    {
        await _commandProcessingChannel.Writer.WriteAsync(wrappedCommand);
    }

    public async ValueTask DisposeAsync()
    {
        // Cancelling first makes the loop cancel, rather than run, any command it reads from now
        // on.
        _cancellationTokenSource.Cancel();

        // Each command drained here is completed as cancelled, so its awaiting caller receives a
        // Cancelled result instead of a task that never finishes.
        while (_commandProcessingChannel.Reader.Count > 0)
        {
            var commandInChannel = await _commandProcessingChannel.Reader.ReadAsync();
            commandInChannel.SetCancelled();
            _appLogger.LogOperationCancelled(commandInChannel.CommandName);
        }
    }

    private async Task ProcessCommandsLoopAsync() 
    {
        while (_cancellationTokenSource.IsCancellationRequested is false)
        {
            // If the token is cancelled during this wait, it throws OperationCanceledException,
            // which ends the loop task.
            await _commandProcessingChannel.Reader.WaitToReadAsync(_cancellationTokenSource.Token).ConfigureAwait(false);

            if (_commandProcessingChannel.Reader.Completion.IsCompleted)
            {
                break;
            }

            // Example: queued B1, B2, N1, B3 (B bundleable, N not) gives the bundle [B1, B2] and
            // the individual N1; B3 waits for the next pass.
            var individualCommand = ProcessCommandsInChannel(out var bundledCommands);

            if (bundledCommands.Count > 0)
            {
                await ExecuteBundledWrappedCommandAsync(bundledCommands);
                bundledCommands.Clear();
            }

            if (individualCommand is not null)
            {
                await ExecuteWrappedCommandAsync(individualCommand);
            }
        }
    }

    private HalCommandWrapper? ProcessCommandsInChannel(out List<HalCommandWrapper> commandsToBundle)
    {
        var localCommandBundle = new List<HalCommandWrapper>();
        HalCommandWrapper? nonBundedCommand = null;

        while (_commandProcessingChannel.Reader.Count > 0)
        {
            // After cancellation, commands still read here are completed as cancelled.
            if (_commandProcessingChannel.Reader.TryRead(out var commandFromQueue))
            {
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    commandFromQueue.SetCancelled();
                    _appLogger.LogOperationCancelled(commandFromQueue.CommandName);
                }
                else if (commandFromQueue.CanBeBundled)
                {
                    localCommandBundle.Add(commandFromQueue);
                }
                else
                {
                    nonBundedCommand = commandFromQueue;
                    // Breaking here leaves later commands in the channel, so they run only after
                    // this one.
                    break;
                }
            }
        }

        commandsToBundle = localCommandBundle;
        return nonBundedCommand;
    }

    private Task ExecuteBundledWrappedCommandAsync(List<HalCommandWrapper> wrappedCommands)
    {
        // ExecuteWrappedCommandAsync catches each command's exception and records it on that
        // wrapper, so one failure does not fault WhenAll or stop the other commands.
        return Task.WhenAll(wrappedCommands.Select(ExecuteWrappedCommandAsync));
    }

    private async Task ExecuteWrappedCommandAsync(HalCommandWrapper wrappedCommand)
    {
        // Finish is called only on the success path; the sensor is disposed in both cases.
        using var sensor = _performanceMeasurementService.StartMeasurement($"Tech.HALCommand.{wrappedCommand.CommandName}");
        try
        {
            _appLogger.LogOperationStarted(caller: wrappedCommand.CommandName);

            await wrappedCommand.ExecuteAsync().ConfigureAwait(false);

            wrappedCommand.SetCompleted();
            _appLogger.LogOperationSucceeded(caller: wrappedCommand.CommandName);
            sensor.Finish();
        }
        catch (Exception e)
        {
            // The failure is reported on the wrapper as a Failure result, and the loop carries on.
            wrappedCommand.SetFailed(e);
            _appLogger.LogOperationFailed(e, caller: wrappedCommand.CommandName);
        }
    }
}
