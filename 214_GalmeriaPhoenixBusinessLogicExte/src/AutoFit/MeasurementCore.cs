/*
 * Runs auto-fit real-ear measurement sequences for a fitting session as actions on the action
 * queue. Each run builds an ordered list of steps through a step builder, using a step factory
 * chosen by the session's REM procedure. The steps are executed one at a time, and a finalization
 * action runs when they complete, abort or are canceled. Steps reach back into this instance
 * through IMeasurementContext for two auto-reset gates and the cancel and mute flags. Stop and
 * communication errors set the cancel flag and release both gates, while hearing-instrument Ready
 * reports release only the programming gate.
 */
using System;
using System.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core.Extensions;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;

/// <summary>
/// Exported as a singleton, so the cancel and mute flags and both gates are shared by every fitting
/// session that uses this service.
/// </summary>
[Export(new[] { typeof(IAutoFitMeasurementCore) }, IsSingleton = true)]
internal class MeasurementCore : ILoggable, IAutoFitMeasurementCore, IHIConnectionCallbacks, IMeasurementContext ,IDisposable
{
    // Starts unsignaled; Resume and cancellation call Continue on it, and steps reach it through
    // IMeasurementContext.MeasurementAutoResetEvent.
    private readonly AutoResetEventExecutionHolderAdapter measurementAutoResetEvent = new AutoResetEventExecutionHolderAdapter(new AutoResetEvent(false));
    // Starts unsignaled; released by a Ready communication state during an aided measurement and
    // by cancellation, and exposed to steps as IMeasurementContext.ProgrammingAutoResetEvent.
    private readonly AutoResetEventExecutionHolderAdapter programmingAutoResetEvent = new AutoResetEventExecutionHolderAdapter(new AutoResetEvent(false));
    // Set by SetShouldBeCanceled and cleared only through IMeasurementContext.ResetInternalFlags,
    // so a cancel stays in effect until a step resets it.
    private bool shouldMeasurementBeCanceled = false;
    // Written by steps through IMeasurementContext.IsAffectingMuteState; while true,
    // CommunicationStatesChanged ignores Ready reports.
    private bool isAffectingMuteState = false;
    private readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;
    private readonly Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor;
    private readonly Lazy<IActionQueue> actionQueue;
    private readonly Lazy<ISessionStorage> sessionStorage;
    private readonly Lazy<IMediumConnectionStorage> mediumConnectionStorage;
    private StepFactorySelector stepFactorySelector;

    [ImportingConstructor]
    public MeasurementCore(
        Lazy<IMeasurementDataAccessor> measurementDataAccessor,
        Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor,
        Lazy<IActionQueue> actionQueue,
        Lazy<ISessionStorage> sessionStorage,
        Lazy<IMediumConnectionStorage> mediumConnectionStorage,
        StepFactorySelector stepFactorySelector,
        [Instance(IsOptional = true)] ILogging<MeasurementCore>? logging = null)
    {
        this.measurementDataAccessor = measurementDataAccessor;
        this.remDeviceStateDataAccessor = remDeviceStateDataAccessor;
        this.actionQueue = actionQueue;
        this.sessionStorage = sessionStorage;
        this.mediumConnectionStorage = mediumConnectionStorage;
        Logging = logging;
        this.stepFactorySelector = stepFactorySelector;
    }

    public void StartAidedMeasurement(string fittingSessionId, string remSessionId, RemMeasurementConfiguration config)
    {
        // The context key is derived from the fitting session, and the mode switch and all steps
        // run when the queue executes this action, not during this call.
        actionQueue.Value.QueuePriorityAction(MeasurementContext(fittingSessionId), () =>
        {
            switch (config.GainAdjustmentMode)
            {
                case GainAdjustmentMode.Automatic:
                    RunAidedAutomaticMeasurement(fittingSessionId, remSessionId, config);
                    break;
                case GainAdjustmentMode.Manual:
                    RunAidedManualMeasurement(fittingSessionId, remSessionId, config);
                    break;
                default:
                    // Thrown inside the queued action, so an unsupported mode is only detected
                    // when the queue runs it.
                    throw new ArgumentException($"Tried to adjust HI gain by applying unknown adjustment mode: {config.GainAdjustmentMode}");
            }
        }, nameof(StartAidedMeasurement));
    }

    public void StartUnaidedManualMeasurement(string fittingSessionId, string remSessionId, RemMeasurementConfiguration config)
    {
        actionQueue.Value.QueuePriorityAction(MeasurementContext(fittingSessionId), () => RunUnaidedMeasurement(fittingSessionId, remSessionId, config), nameof(StartUnaidedManualMeasurement));
    }

    public void Stop()
    {
        // Only flags and releases the gates; the step currently running still finishes before
        // RunSteps sees the flag and stops.
        SetShouldBeCanceled();
    }

    public void Resume()
    {
        // Releases only the measurement gate; a step waiting on the programming gate stays
        // blocked.
        measurementAutoResetEvent.Continue();
    }

    public void RemovePreviousMeasurement(string fittingSessionId)
    {
        using ISessionDataTransaction writableSession = sessionStorage.Value.GetSessionForWrite(fittingSessionId);
        // The removal is made on the write transaction's session and persisted by the Commit
        // before the using block disposes the transaction.
        measurementDataAccessor.Value.RemovePreviousMeasurements(writableSession.Session);
        writableSession.Commit();
    }

    // Returns this instance, so connection events are delivered to the callback methods below.
    public IHIConnectionCallbacks ConnectionCallback => this;

    public void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState)
    {
    }

    public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable, AdditionalErrorInformation? additionalErrorInformation)
    {
        // Every communication error, recoverable or not, cancels the running measurement.
        Stop();
    }

    public void CommunicationStatesChanged(string mediumSessionId, string port, CommunicationStates communicationStates)
    {
        // Events for a medium session with no mapped fitting session are logged and dropped.
        if (!mediumConnectionStorage.Value.TryFindSessionIdForMediumConnectionId(mediumSessionId, out string? fittingSessionId))
        {
            this.Log().Warn("Unable to get non-empty FittingSessionId for MediumSessionId '" + mediumSessionId + "'");
            return;
        }
        SessionData readableSession = sessionStorage.Value.GetSessionForRead(fittingSessionId);

        // Programming is treated as done only when the device reports Ready during an aided run,
        // and not while mute is being toggled, since muting also produces communication traffic
        // that must not release the waiting step.
        if (communicationStates.HasFlag(CommunicationStates.Ready) &&
            measurementDataAccessor.Value.IsAidedMeasurementInProgress(readableSession) &&
            !isAffectingMuteState)
        {
            programmingAutoResetEvent.Continue();
        }
    }

    public void ProgramChanged(string mediumSessionId, string port, string program)
    {

    }

    public void BleConnectionStateChanged(string sessionId, string port, BleConnectionState bleConnectionState)
    {
    }

    public void BleBondingStateChanged(string sessionId, string port, BondingState bondingState)
    {
    }

    public void Dispose()
    {
        measurementAutoResetEvent.Dispose();
        programmingAutoResetEvent.Dispose();
    }

    public ILogging? Logging { get; private set; }

    // An unaided run is a single measurement step with no session state to restore.
    private void RunUnaidedMeasurement(string fittingSessionId, string remSessionId, RemMeasurementConfiguration config)
    {
        SessionData readableSession = sessionStorage.Value.GetSessionForRead(fittingSessionId);
        RemProcedure remProcedure = remDeviceStateDataAccessor.Value.GetRemProcedure(readableSession);
        var stepBuilder =new StepBuilder(GetInitializedStepFactory(fittingSessionId, remSessionId, config, remProcedure))
                            .PerformMeasurement(MeasurementType.Unaided);
        Action measurementFinalization= () => { }; // Can be empty, due to no state was changed by the Unaided measurement.
        RunSteps(stepBuilder, measurementFinalization);
    }

    private void RunAidedAutomaticMeasurement(string fittingSessionId, string remSessionId, RemMeasurementConfiguration config)
    {
        SessionData readableSession = sessionStorage.Value.GetSessionForRead(fittingSessionId);
        RemProcedure remProcedure = remDeviceStateDataAccessor.Value.GetRemProcedure(readableSession);

        // The order matters: preparation and session state come first, equalization runs inside
        // the muted block, and the gain adjustment sits between the before and after aided
        // measurements, so each measurement brackets the adjustment.
        var stepBuilder =new StepBuilder(GetInitializedStepFactory(fittingSessionId, remSessionId, config, remProcedure))
                            .PrepareForMeasurement()
                            .PrepareSessionStateForAidedMeasurement()
                            .SetSessionDataForAutomaticMeasurement()
                            .ConsiderReprescription()
                            .WhileMuted(b => b.PerformEqualization())
                            .PerformMeasurement(MeasurementType.AidedBeforeAdjustment)
                            .PerformGainAdjustement()
                            .PerformMeasurement(MeasurementType.AidedAfterAdjustment)
                            .LogDataAfterMeasurement();
        // Resets the measuring state and the automatic-flow flags once the steps end, whether they
        // completed, aborted or were canceled.
        Action measurementFinalization= () => FinalizeAutomaticMeasurementFlow(fittingSessionId);
        RunSteps(stepBuilder, measurementFinalization);
    }

    private void RunAidedManualMeasurement(string fittingSessionId, string remSessionId, RemMeasurementConfiguration config)
    {
        SessionData readableSession = sessionStorage.Value.GetSessionForRead(fittingSessionId);
        RemProcedure remProcedure = remDeviceStateDataAccessor.Value.GetRemProcedure(readableSession);
        // The manual flow shares the preparation and muted equalization with the automatic flow,
        // but skips represcription and gain adjustment and takes one manual measurement.
        var stepBuilder =new StepBuilder(GetInitializedStepFactory(fittingSessionId, remSessionId, config, remProcedure))
                            .PrepareForMeasurement()
                            .PrepareSessionStateForAidedMeasurement()
                            .WhileMuted(b => b.PerformEqualization())
                            .PerformMeasurement(MeasurementType.Manual);
        Action measurementFinalization = () => FinalizeReagManualMeasurement(fittingSessionId);
        RunSteps(stepBuilder, measurementFinalization);
    }

    // Runs the steps in builder order. For example, if Stop is called while the third step runs,
    // that step returns, the flag check ends the loop, finalization runs once, and the remaining
    // steps are skipped.
    private void RunSteps(StepBuilder stepBuilder, Action measurementFinalization)
    {
        foreach (IMeasurementStep measurementStep in stepBuilder.Steps)
        {
            try
            {
                this.Log().Info($"MeasurementCore: Run Step " + measurementStep.GetType().FullName);
                measurementStep.Perform();
            }
            catch(MeasurementStepAbortedException)
            {
                // An aborted step ends the run the same way as a cancel, with finalization run
                // exactly once.
                measurementFinalization();
                return;
            }
            // The cancel flag is checked only between steps, so a cancel takes effect after the
            // current step returns.
            if (shouldMeasurementBeCanceled)
            {
                measurementFinalization();
                return;
            }
        }
        measurementFinalization();
    }

    // Releases both gates so that a step blocked on either one can return and the loop can observe
    // the cancel flag.
    private void SetShouldBeCanceled()
    {
        measurementAutoResetEvent.Continue();
        shouldMeasurementBeCanceled = true;
        programmingAutoResetEvent.Continue();
    }

    // For a fitting session "s1" this yields "s1_AutoFitMeasurement", so every measurement action
    // of one session shares a single queue context.
    private string MeasurementContext(string fittingSessionId) => $"{fittingSessionId}_AutoFitMeasurement";

    private void FinalizeReagManualMeasurement(string fittingSessionId)
    {
        // Commits through SessionHelpers with the action queue. The measuring state is replaced
        // with a fresh AutoFitMeasuringState, and the manual in-progress and
        // last-in-automatic-flow flags are cleared.
        SessionHelpers.CommitTransaction(
        sessionStorage, actionQueue, fittingSessionId, tx =>
        {
            measurementDataAccessor.Value.SetMeasuringState(tx.Session, new AutoFitMeasuringState());
            measurementDataAccessor.Value.SetIsAidedManualMeasurementInProgress(tx.Session, false);
            measurementDataAccessor.Value.SetIsLastMeasurementInAutomaticFlow(tx.Session, false);
        }
        );
    }

    private void FinalizeAutomaticMeasurementFlow(string fittingSessionId)
    {
        // Besides resetting the measuring state and the automatic flags, the automatic flow also
        // clears the pinched-tube warning raised during the run.
        SessionHelpers.CommitTransaction(
        sessionStorage, actionQueue, fittingSessionId, tx =>
        {
            measurementDataAccessor.Value.SetMeasuringState(tx.Session, new AutoFitMeasuringState());
            measurementDataAccessor.Value.SetIsAidedAutomaticMeasurementInProgress(tx.Session, false);
            measurementDataAccessor.Value.SetPinchedTubeWarningOccurred(tx.Session, false);
            measurementDataAccessor.Value.SetIsLastMeasurementInAutomaticFlow(tx.Session, false);
        }
        );
    }

    private IStepFactory GetInitializedStepFactory(string fittingSessionId, string remSessionId, RemMeasurementConfiguration config, RemProcedure remProcedure)
    {
        // The factory is chosen by REM procedure and initialized with this instance as the
        // measurement context, so its steps share these gates and flags.
        IStepFactory stepFactory = stepFactorySelector.Select(remProcedure);
        stepFactory.Initialize(fittingSessionId, remSessionId, config, this);
        return stepFactory;
    }

    IExecutionHolder IMeasurementContext.MeasurementAutoResetEvent => measurementAutoResetEvent;

    IExecutionHolder IMeasurementContext.ProgrammingAutoResetEvent => programmingAutoResetEvent;

    bool IMeasurementContext.ShouldMeasurementBeCanceled => shouldMeasurementBeCanceled;

    bool IMeasurementContext.IsAffectingMuteState { get => isAffectingMuteState; set => isAffectingMuteState = value; }

    // Clears only the cancel flag; the mute flag is changed only through its own setter.
    void IMeasurementContext.ResetInternalFlags()
    {
        this.shouldMeasurementBeCanceled = false;
    }
}
