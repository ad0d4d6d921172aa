/*
 * Runs a firmware update for the selected hearing instruments that have an update package keyed by
 * their serial number, reporting each step as an UpdateState to an observer. ExecuteAsync runs
 * three phases in order: Initialize detects the instruments and fixes each side's update token,
 * PrepareBackupAsync opens an update session and backs up fitting data unless a backup already
 * exists for that serial and token, and ApplyUpdateAsync applies the package, restores the backup
 * and ends the session. All phases share per-side fields holding the update token and the session
 * state, keyed on whether the instrument is on the left side. When a phase fails, it ends any
 * session still open without notifying or rethrowing, marks the side Failed, sends a failure step
 * and rethrows.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.MpHal.DeviceUpdateManager;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.DataBackup;
using Syrora.OneApp.Lib.InternalFramework;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using static Syrora.OneApp.Lib.Diagnostics.Contracts.AppLoggerExtensions;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.Command;

internal sealed class WfuCommand(
    IDeviceUpdateManager deviceUpdateManager,
    IFittingDataBackupRepositoryInternal fittingDataBackupRepository,
    IHIConnectionManager hiConnectionManager,
    IAppLogger<WfuCommand> logger) : IWfuCommand
{
    private readonly IDeviceUpdateManager _deviceUpdateManager = deviceUpdateManager;
    private readonly IFittingDataBackupRepositoryInternal _fittingDataBackupRepository = fittingDataBackupRepository;
    private readonly IHIConnectionManager _hiConnectionManager = hiConnectionManager;
    private readonly IAppLogger<WfuCommand> _logger = logger;
    /// <summary>
    /// Random tokens are fallbacks. ReadOrCreateUpdateTokens replaces each one with the token from
    /// the instrument's firmware data when that token is not null. The backup lookup then uses that
    /// token.
    /// </summary>
    private Guid _leftUpdateToken = Guid.NewGuid();
    private Guid _rightUpdateToken = Guid.NewGuid();
    /// <summary>
    /// Both sides start as ClosedSession, the enum's zero value. Cleanup therefore skips a side
    /// whose session was never opened, and ApplyUpdateAsync opens a session when the backup step
    /// was skipped.
    /// </summary>
    private HalDfuManagerState _leftHalState;
    private HalDfuManagerState _rightHalState;

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, WfuCommandParameter parameter, CancellationToken token)
    {
        // The session id and the instrument list are resolved outside the try. A missing session
        // id throws ArgumentException without the "Failed executing" log entry.
        var sessionId = GetSessionId(currentSessionState);
        var updatePackages = parameter.UpdatePackages;
        var stateObserver = parameter.UpdateProgressObserver;
        // Only instruments whose serial number is a key in the packages take part. An empty
        // selection still reaches DetectAsync, with an empty port array.
        var instruments = GetUpdatableHearingInstruments(currentSessionState, updatePackages);

        try
        {
            // The order matters. Tokens must be settled before backups are looked up by token, and
            // backups must exist before ApplyUpdateAsync restores them.
            await Initialize(sessionId, instruments, stateObserver, token);
            await PrepareBackupAsync(sessionId, instruments, stateObserver);
            await ApplyUpdateAsync(sessionId, instruments, updatePackages, stateObserver);
        }
        catch (Exception e)
        {
            _logger.Error(e, "Failed executing WFU command.");
            throw;
        }

        return Unit.Default;
    }

    /// <summary>
    /// Polly retries any exception up to retryCount times, waiting 1 s before each retry. With 5,
    /// that is up to 6 attempts and about 5 s of waiting, after which the last exception
    /// propagates.
    /// </summary>
    private async Task ExecuteWithPolicy(Func<Task> action, int retryCount)
    {
        var initialRun = Policy.Handle<Exception>().WaitAndRetryAsync(retryCount, _ => TimeSpan.FromSeconds(1),
            (exception, span) => { _logger.Debug("Retrying operation, initial run failed with error: {Message}", exception.Message); });

        await initialRun.ExecuteAsync(action);
    }

    private async Task Initialize(
        string sessionId,
        IReadOnlyCollection<IHearingInstrument> instruments,
        IObserver<UpdateState> progressObserver,
        CancellationToken token)
    {
        // Each instrument is notified as Initializing and gets its final token before detection.
        // Later notifications, including failure ones, therefore carry that token.
        instruments.ForEach(hi =>
        {
            Initialize(hi, progressObserver);
        });

        try
        {
            // One detection call covers all ports, so a failure cannot be tied to a single
            // instrument. Every instrument is marked Failed and notified FailedNotMuted.
            await _hiConnectionManager.DetectAsync(sessionId, instruments.Select(i => i.Port).ToArray(), InstrumentScanMode.ScanWithRetries, token);
        }
        catch (Exception e)
        {
            _logger.Error(e, "Failed during initialize.");
            instruments.ForEach(hi =>
            {
                SetNewHalState(hi, HalDfuManagerState.Failed);
                NotifyStateChanged(progressObserver, hi, HiUpdateStep.FailedNotMuted);
            });
            throw;
        }
    }

    private void Initialize(IHearingInstrument instrument, IObserver<UpdateState> progressObserver)
    {
        NotifyStateChanged(progressObserver, instrument, HiUpdateStep.Initializing);
        ReadOrCreateUpdateTokens(instrument);
    }

    private Task PrepareBackupAsync(
        string sessionId,
        IReadOnlyCollection<IHearingInstrument> instruments,
        IObserver<UpdateState> progressObserver)
    {
        // A stored backup for this serial and token skips opening the session and backing up. The
        // side stays ClosedSession, and ApplyUpdateAsync later opens the session.
        return instruments.ForEachParallelAsync(async hi =>
        {
            try
            {
                var stored = await _fittingDataBackupRepository.HasStoredFittingData(hi.GetSerialNumber(), GetUpdateToken(hi));
                if (stored)
                {
                    _logger.Debug("Fitting data is stored for hi {instrument}", hi.Port);
                    return;
                }

                await TryBeginUpdateSessionAsync(sessionId, hi, progressObserver);
                await TryBackupFittingDataAsync(sessionId, hi, progressObserver);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed during open session.");
                // Cleanup ends the session if it is not closed. The Failed state set afterwards
                // overrides the ClosedSession that a successful end would have written, so later
                // phases see Failed.
                await CleanupErrorsAsync(sessionId, [hi], progressObserver);
                SetNewHalState(hi, HalDfuManagerState.Failed);
                NotifyStateChanged(progressObserver, hi, HiUpdateStep.FailedNotMuted);
                throw;
            }
        });
    }

    private Task ApplyUpdateAsync(
        string sessionId,
        IReadOnlyCollection<IHearingInstrument> instruments,
        HalUpdatePackages packages,
        IObserver<UpdateState> progressObserver)
    {
        return instruments.ForEachParallelAsync(async hi =>
        {
            try
            {
                // A session opened during the backup phase is reused. Otherwise (ClosedSession or
                // Failed) a new one is begun.
                if (GetHalState(hi) != HalDfuManagerState.OpenedSession)
                {
                    await TryBeginUpdateSessionAsync(sessionId, hi, progressObserver);
                }

                await TryApplyUpdatePackageAsync(sessionId, hi, packages, progressObserver);
                await TryRestoreFittingDataBackupAsync(sessionId, hi, progressObserver);
                await TryEndUpdateSessionAsync(sessionId, hi, progressObserver);
                // Succeed is reported only after the package, the restore and the end of the
                // session have all completed without an exception.
                NotifyStateChanged(progressObserver, hi, HiUpdateStep.Succeed);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed applying update.");
                await CleanupErrorsAsync(sessionId, [hi], progressObserver);
                SetNewHalState(hi, HalDfuManagerState.Failed);
                // A failure in this phase reports FailedMuted, while failures during detection or
                // backup report FailedNotMuted.
                NotifyStateChanged(progressObserver, hi, HiUpdateStep.FailedMuted);
                throw;
            }
        });
    }

    private Task CleanupErrorsAsync(string sessionId, IEnumerable<IHearingInstrument> instruments,
        IObserver<UpdateState> progressObserver)
    {
        // Instruments still marked OpenedSession or Failed get an end-session attempt with
        // notification off and rethrow off. An error during cleanup is therefore logged and
        // swallowed, and the caller's original exception is what gets rethrown.
        return instruments.ForEachParallelAsync(hi => GetHalState(hi) == HalDfuManagerState.ClosedSession
            ? Task.CompletedTask
            : TryEndUpdateSessionAsync(sessionId, hi, progressObserver, false, false));
    }

    private Task TryBeginUpdateSessionAsync(
        string sessionId,
        IHearingInstrument instrument,
        IObserver<UpdateState> progressObserver)
    {
        return TryExecuteStepAsync(
            internalOperation: async () =>
            {
                // Begin is retried up to 5 more times. OpenedSession is recorded only after it
                // succeeds, so after a failed begin the state is unchanged and cleanup still tries
                // to end the session.
                await ExecuteWithPolicy(() =>
                    _deviceUpdateManager.BeginUpdateSessionAsync(sessionId, instrument.Port, GetUpdateToken(instrument), instrument.GetSerialNumber()), 5);
                SetNewHalState(instrument, HalDfuManagerState.OpenedSession);
            },
            instrument,
            HiUpdateStep.BeginningUpdateSession,
            progressObserver);
    }

    private Task TryBackupFittingDataAsync(
        string sessionId,
        IHearingInstrument instrument,
        IObserver<UpdateState> progressObserver)
    {
        // Backup and restore run once, without the retry policy used for beginning and ending a
        // session.
        return TryExecuteStepAsync(
            () => _fittingDataBackupRepository.BackupFittingDataAsync(instrument, sessionId, GetUpdateToken(instrument)),
            instrument,
            HiUpdateStep.BackingUpFittingData,
            progressObserver);
    }

    private Task TryApplyUpdatePackageAsync(
        string sessionId,
        IHearingInstrument instrument,
        HalUpdatePackages packages,
        IObserver<UpdateState> progressObserver)
    {
        return TryExecuteStepAsync(
            () => _deviceUpdateManager.ApplyUpdateAsync(sessionId, instrument.Port, GetUpdateToken(instrument), packages[instrument.GetSerialNumber()]),
            instrument,
            HiUpdateStep.ApplyingUpdatePackage,
            progressObserver);
    }

    private Task TryRestoreFittingDataBackupAsync(
        string sessionId,
        IHearingInstrument instrument,
        IObserver<UpdateState> progressObserver)
    {
        return TryExecuteStepAsync(
            () => _fittingDataBackupRepository.RetrieveFittingDataBackupAsync(instrument, sessionId, GetUpdateToken(instrument)),
            instrument,
            HiUpdateStep.RestoringFittingData,
            progressObserver);
    }

    private Task TryEndUpdateSessionAsync(
        string sessionId,
        IHearingInstrument instrument,
        IObserver<UpdateState> progressObserver,
        bool shouldNotify = true,
        bool shouldRethrow = true)
    {
        return TryExecuteStepAsync(async () =>
            {
                await ExecuteWithPolicy(() =>
                    _deviceUpdateManager.EndUpdateSessionAsync(sessionId, instrument.Port, GetUpdateToken(instrument), TargetConnectionOption.Disconnect), 5);
                SetNewHalState(instrument, HalDfuManagerState.ClosedSession);
            },
            instrument,
            HiUpdateStep.EndingUpdateSession,
            progressObserver,
            shouldNotify,
            shouldRethrow);
    }

    /// <summary>
    /// Notifies the step (unless muted), logs the start, awaits the operation and logs success. Any
    /// exception, including one thrown by the observer, is logged and then rethrown only when
    /// shouldRethrow is true; otherwise the step fails silently.
    /// </summary>
    private async Task TryExecuteStepAsync(
        Func<Task> internalOperation,
        IHearingInstrument hi,
        HiUpdateStep hiUpdateStep,
        IObserver<UpdateState> progressObserver,
        bool shouldNotify = true,
        bool shouldRethrow = true)
    {
        // The message is built before the operation runs, so it logs the HAL state as it was
        // before this step.
        var message = $"HI side: {hi.Side}, HAL state: {GetHalState(hi)}";
        var updateStateString = hiUpdateStep.ToString();
        try
        {
            if (shouldNotify)
            {
                NotifyStateChanged(progressObserver, hi, hiUpdateStep);
            }

            _logger.LogOperationStarted(message, updateStateString);

            await internalOperation();

            _logger.LogOperationSucceeded(message, updateStateString);
        }
        catch (Exception e)
        {
            _logger.LogOperationFailed(e, updateStateString);
            if (shouldRethrow)
            {
                throw;
            }
        }
    }

    private void NotifyStateChanged(IObserver<UpdateState> progressObserver, IHearingInstrument hi, HiUpdateStep step)
    {
        _logger.Debug("Setting new update state: {step} for HI side: {Side}, port: {Port}", step, hi.Side, hi.Port);
        // Each report carries the side's current update token, the serial number, the side and the
        // step.
        progressObserver.OnNext(new UpdateState(GetUpdateToken(hi), hi.GetSerialNumber(), hi.Side, step));
    }

    private IReadOnlyCollection<IHearingInstrument> GetUpdatableHearingInstruments(
        ISessionState currentSessionState,
        HalUpdatePackages packages)
    {
        return currentSessionState.SelectedHearingInstruments.GetHearingInstruments()
            .Where(hi => packages.ContainsKey(hi.IdentificationData.SerialNumber)).ToList();
    }

    private static string GetSessionId(ISessionState currentSessionState)
    {
        return currentSessionState.SessionId
               ?? throw new ArgumentException("Cannot start update session with no active hal session");
    }

    private HalDfuManagerState GetHalState(IHearingInstrument instrument)
    {
        // Any side other than Left reads the right-side slot.
        return instrument.Side == Side.Left ? _leftHalState : _rightHalState;
    }

    private Guid GetUpdateToken(IHearingInstrument instrument)
    {
        return instrument.Side == Side.Left ? _leftUpdateToken : _rightUpdateToken;
    }

    private void ReadOrCreateUpdateTokens(IHearingInstrument instrument)
    {
        if (instrument.Side == Side.Left)
        {
            _logger.Debug("Creating left update token: from HI: {UpdateToken} generated token: {leftUpdateToken}", instrument.FirmwareData.UpdateToken, _leftUpdateToken);
            // A null token from the instrument keeps the generated Guid; a non-null one replaces
            // it.
            _leftUpdateToken = instrument.FirmwareData.UpdateToken ?? _leftUpdateToken;
        }
        else
        {
            _logger.Debug("Creating right update token: from HI: {UpdateToken} generated token: {rightUpdateToken}", instrument.FirmwareData.UpdateToken, _rightUpdateToken);
            _rightUpdateToken = instrument.FirmwareData.UpdateToken ?? _rightUpdateToken;
        }
    }

    private void SetNewHalState(IHearingInstrument instrument, HalDfuManagerState state)
    {
        // As with the tokens, every non-left side writes the right-side slot, so two instruments
        // on the same side share one state.
        if (instrument.Side == Side.Left)
        {
            _leftHalState = state;
        }
        else
        {
            _rightHalState = state;
        }
    }

    /// <summary>
    /// Order matters: ClosedSession is first, so it is the value both state fields hold before any
    /// call changes them.
    /// </summary>
    private enum HalDfuManagerState
    {
        ClosedSession,
        OpenedSession,
        Failed
    }
}
