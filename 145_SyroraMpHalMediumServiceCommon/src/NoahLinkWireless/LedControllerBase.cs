/*
 * Turns controller states into LED patterns for the left and right instruments and sends both
 * patterns to the driver facade, with every change serialized by one semaphore. A data transfer
 * holds its pattern for at least three seconds per side. DataTransferBegin arms that side's
 * one-shot timer, and while the timer runs the pattern shown stays DataTransfer whatever is
 * requested. When a timer fires it calls UpdateAsync again, which either repeats the transfer or
 * applies the last requested pattern. SetDetectionStateAsync overrides both LEDs and blocks
 * UpdateAsync until detection ends.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using static Syrora.MpHal.LoggingInterface.LoggingScope;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless;

public abstract class LedControllerBase : ILedController, IDisposable
{
    private readonly INoahLinkWirelessDriverFacade driverFacade;

    private readonly LedActivityTimer ledActivityTimerLeft;
    private readonly LedActivityTimer ledActivityTimerRight;
    private bool isCurrentlyDetecting;
    private bool disposed;
    private readonly ILogger? logger;
    /// <summary>
    /// lastLedPattern* holds the pattern most recently requested for each side.
    /// </summary>
    private LedPatternWrapper lastLedPatternLeft = LedPatternWrapper.PowerOff;
    private LedPatternWrapper lastLedPatternRight = LedPatternWrapper.PowerOff;
    /// <summary>
    /// currentLedPattern* holds what was last sent to the driver. It can stay DataTransfer while
    /// lastLedPattern* already holds the next pattern.
    /// </summary>
    private LedPatternWrapper currentLedPatternLeft = LedPatternWrapper.PowerOff;
    private LedPatternWrapper currentLedPatternRight = LedPatternWrapper.PowerOff;
    /// <summary>
    /// An initial count of 1 makes this an async-capable mutex shared by UpdateAsync,
    /// SetDetectionStateAsync and Dispose.
    /// </summary>
    private readonly SemaphoreSlim ledActivitySync = new SemaphoreSlim(1);

    public LedControllerBase(INoahLinkWirelessDriverFacade driverFacade, ILoggerProvider? loggerProvider)
    {
        this.driverFacade = driverFacade;
        logger = loggerProvider?.GetLogger(GetType().ToString());

        ledActivitySync.Wait();
        try
        {
            // Each side holds the data-transfer pattern for 3000 ms after its last
            // DataTransferBegin.
            ledActivityTimerLeft = new LedActivityTimer(3000, OnLedTimerEventLeft);
            ledActivityTimerRight = new LedActivityTimer(3000, OnLedTimerEventRight);
        }
        finally
        {
            ledActivitySync.Release();
        }
    }

    private void OnLedTimerEventLeft(object? obj)
    {
        // The serial number only labels the logging scope.
        var port = driverFacade?.ProgrammingDeviceInformation?.SerialNumber;
        // Both last patterns are read when the timer fires, without the semaphore, and passed by
        // value. The task runs detached, and its failures go to the logger.
        TaskUtilities.FireAndForgetSafeAsync(OnLedTimerEventAsync(port, InstrumentSide.Left, lastLedPatternLeft, lastLedPatternRight), logger);
    }

    private void OnLedTimerEventRight(object? obj)
    {
        var port = driverFacade?.ProgrammingDeviceInformation?.SerialNumber;
        TaskUtilities.FireAndForgetSafeAsync(OnLedTimerEventAsync(port, InstrumentSide.Right, lastLedPatternLeft, lastLedPatternRight), logger);
    }

    private async Task OnLedTimerEventAsync(string mediumPort, InstrumentSide instrumentSide, LedPatternWrapper lastLedPatternWrapperLeft, LedPatternWrapper lastLedPatternWrapperRight)
    {
        using (logger?.SetScopedContext(new LoggingScope($"{nameof(LedControllerBase)}.{nameof(OnLedTimerEventAsync)}", mediumPort)))
        {
            var state = ControllerState.NotConnected;
            if (instrumentSide == InstrumentSide.Left)
            {
                // If the side still has DataTransfer as its last request, the timer is restarted
                // and the LED keeps showing the transfer. Otherwise TimerUpdate applies the last
                // requested pattern.
                state = lastLedPatternWrapperLeft == LedPatternWrapper.DataTransfer ? ControllerState.DataTransferBegin : ControllerState.TimerUpdate;
            }
            else if (instrumentSide == InstrumentSide.Right)
            {
                state = lastLedPatternWrapperRight == LedPatternWrapper.DataTransfer ? ControllerState.DataTransferBegin : ControllerState.TimerUpdate;
            }

            await this.UpdateAsync(instrumentSide, state).ConfigureAwait(false);
        }
    }

    public async Task UpdateAsync(InstrumentSide side, ControllerState state)
    {
        await ledActivitySync.WaitAsync().ConfigureAwait(false);
        try
        {
            // A request made during detection is dropped, not stored in lastLedPattern*, so it is
            // not replayed when detection ends.
            if (this.isCurrentlyDetecting)
            {
                // Disable changes while detecting - as this should override any other LED pattern. 
                return;
            }

            LedPatternWrapper pattern;
            switch (state)
            {
                case ControllerState.TimerUpdate:
                    // TimerUpdate does not add a new pattern. It re-applies the side's last
                    // request now that its timer has stopped.
                    pattern = (side == InstrumentSide.Left) ? this.lastLedPatternLeft : this.lastLedPatternRight;
                    break;
                case ControllerState.PowerOff:
                    pattern = LedPatternWrapper.PowerOff;
                    break;
                case ControllerState.NotLaunched:
                    pattern = LedPatternWrapper.NotLaunched;
                    break;
                case ControllerState.Initialized:
                    pattern = LedPatternWrapper.Launched;
                    break;
                case ControllerState.Connected:
                    {
                        pattern = LedPatternWrapper.Connected;
                        // Connected stops the running timers, so it shows at once instead of
                        // waiting for the data-transfer hold to end.
                        if (side == InstrumentSide.Left || side == InstrumentSide.Both)
                        {
                            if (ledActivityTimerLeft.IsTimerRunning)
                            {
                                ledActivityTimerLeft.Stop();
                            }
                        }

                        if (side == InstrumentSide.Right || side == InstrumentSide.Both)
                        {
                            if (ledActivityTimerRight.IsTimerRunning)
                            {
                                ledActivityTimerRight.Stop();
                            }
                        }
                    }

                    break;
                case ControllerState.DataTransferBegin:
                    {
                        pattern = LedPatternWrapper.DataTransfer;
                        // Start re-arms a running timer, so each DataTransferBegin extends the
                        // hold by 3 s from this call.
                        if (side == InstrumentSide.Left || side == InstrumentSide.Both)
                        {
                            ledActivityTimerLeft.Start();
                        }

                        if (side == InstrumentSide.Right || side == InstrumentSide.Both)
                        {
                            ledActivityTimerRight.Start();
                        }
                    }

                    break;
                // The timer is left running. Connected is recorded as the last pattern, but the
                // LED stays DataTransfer until the timer fires.
                case ControllerState.DataTransferEnd:
                    pattern = LedPatternWrapper.Connected;
                    break;
                case ControllerState.FirmwareUpdate:
                    pattern = LedPatternWrapper.FirmwareUpdate;
                    break;
                case ControllerState.CommunicationError:
                    pattern = LedPatternWrapper.LostConnection;
                    break;
                case ControllerState.NotConnected:
                    pattern = LedPatternWrapper.NotConnected;
                    break;
                case ControllerState.LostConnection:
                    {
                        pattern = LedPatternWrapper.LostConnection;
                    }

                    break;
                default:
                    // Thrown inside the try, so the finally still releases the semaphore.
                    throw new ArgumentException(
                        FormattableString.Invariant($"Unsupported LED state"),
                        nameof(state));
            }

            switch (side)
            {
                case InstrumentSide.Left:
                    {
                        // Example: Begin sets last and current to DataTransfer and arms the timer.
                        // End within 3 s sets last to Connected, but current stays DataTransfer.
                        // When the timer fires, TimerUpdate finds it stopped and sends Connected.
                        lastLedPatternLeft = pattern;
                        // Skips the driver call when the side already shows the chosen pattern.
                        if (this.currentLedPatternLeft == pattern)
                        {
                            return;
                        }

                        this.currentLedPatternLeft = ledActivityTimerLeft.IsTimerRunning
                            ? LedPatternWrapper.DataTransfer
                            : pattern;
                    }

                    break;
                case InstrumentSide.Right:
                    {
                        lastLedPatternRight = pattern;
                        if (currentLedPatternRight == pattern)
                        {
                            return;
                        }

                        this.currentLedPatternRight = ledActivityTimerRight.IsTimerRunning
                            ? LedPatternWrapper.DataTransfer
                            : pattern;
                    }

                    break;
                case InstrumentSide.Both:
                    {
                        lastLedPatternLeft = pattern;
                        lastLedPatternRight = pattern;
                        if (this.currentLedPatternLeft == pattern && this.currentLedPatternRight == pattern)
                        {
                            return;
                        }

                        if (ledActivityTimerLeft is not null && ledActivityTimerLeft!.IsTimerRunning)
                        {
                            currentLedPatternLeft = LedPatternWrapper.DataTransfer;
                        }
                        else
                        {
                            currentLedPatternLeft = pattern;
                        }

                        if (ledActivityTimerRight is not null && ledActivityTimerRight!.IsTimerRunning)
                        {
                            currentLedPatternRight = LedPatternWrapper.DataTransfer;
                        }
                        else
                        {
                            currentLedPatternRight = pattern;
                        }
                    }

                    break;

                // Any other side value records nothing and sends nothing.
                default:
                    return;
            }

            logger?.Debug($"Led pattern set Left = {currentLedPatternLeft} Right = {currentLedPatternRight}");
            if (currentLedPatternLeft == LedPatternWrapper.LostConnection || currentLedPatternRight == LedPatternWrapper.LostConnection)
            {
                // This driver call is started on a thread-pool thread. Both branches await it
                // before the semaphore is released.
                await Task.Run(() => driverFacade!.SetLedPatternsAsync(currentLedPatternLeft, currentLedPatternRight)).ConfigureAwait(false);
            }
            else
            {
                await driverFacade!.SetLedPatternsAsync(currentLedPatternLeft, currentLedPatternRight).ConfigureAwait(false);
            }
        }
        finally
        {
            ledActivitySync.Release();
        }
    }

    public async Task SetDetectionStateAsync(bool isDetecting)
    {
        await ledActivitySync.WaitAsync().ConfigureAwait(false);
        try
        {
            // Set first, so any UpdateAsync that acquires the semaphore after this returns early
            // until detection is turned off.
            this.isCurrentlyDetecting = isDetecting;

            if (isDetecting)
            {
                // Override LED pattern while detecting
                await this.driverFacade!.SetLedPatternsAsync(LedPatternWrapper.DataTransfer, LedPatternWrapper.DataTransfer).ConfigureAwait(false);
            }
            else
            {
                // currentLedPattern* is not changed here, so the next UpdateAsync compares against
                // the patterns recorded before detection.
                await this.driverFacade!.SetLedPatternsAsync(LedPatternWrapper.Launched, LedPatternWrapper.Launched).ConfigureAwait(false);
            }
        }
        finally
        {
            ledActivitySync.Release();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (this.disposed || !disposing)
        {
            return;
        }

        // Waits for any UpdateAsync or SetDetectionStateAsync in progress, so the timers are not
        // disposed while they are in use.
        this.ledActivitySync.Wait();
        try
        {
            ledActivityTimerLeft.Dispose();
            ledActivityTimerRight.Dispose();
        }
        finally
        {
            this.ledActivitySync.Release();
        }

        // Disposed after release. A later call returns early because the disposed flag is set.
        this.ledActivitySync.Dispose();

        this.disposed = true;
    }
}
