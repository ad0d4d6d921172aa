/*
 * Runs a repeating feedback risk indicator for the left and right side of a fitting session and
 * reports each result to the event broker. The constructor gives ExecuteFeedbackRiskMeasurement to
 * the shared communication state, so each measurement starts through
 * communicationState.ExecuteMeasurement. StartRiskMeasurement resets both sides, subscribes the
 * communication state to the connection manager and can start the sides at once. Each cycle holds
 * a one-permit semaphore for its side, loads the configuration and parameters, waits in a delay
 * job, checks the instrument connection and then runs an IndicatorMeasurementJob whose result is
 * sent and persisted. The pause and stop flags in the communication state gate several of these
 * steps, and pausing sends NoRisk first.
 */
using System;
using System.Linq;
using System.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

[Export("Implementation", typeof(IFeedbackIndicatorManager), IsSingleton = true)]
internal class FeedbackIndicatorManager : IFeedbackIndicatorManager, ILoggable, IDisposable
{
    /// <summary>
    /// One permit per side allows at most one cycle per side to hold the semaphore; a trigger that
    /// arrives while the permit is taken is dropped by the CurrentCount check, not queued.
    /// </summary>
    private const int NumberOfConcurrentThreads = 1;

    private readonly IFeedbackIndicatorMeasurement feedbackIndicatorMeasurement;
    private readonly IHIConnectionManager hiConnectionManager;
    private readonly ISessionStorage sessionStorage;
    private readonly IMediumConnectionStorage mediumConnectionStorage;
    private readonly IFittingEngineEventBroker? eventBrokerCallback;
    private readonly IIndicatorExecutionParameters indicatorExecutionParameters;
    private readonly FeedbackIndicatorManagerConfigurator feedbackIndicatorManagerConfigurator;
    private readonly ICommunicationState communicationState;

    public ILogging? Logging { get; private set; }
    /// <summary>
    /// Each side has its own semaphore, so left and right cycles can overlap while each side stays
    /// serialized; both are disposed in Dispose.
    /// </summary>
    private readonly Sideable<SemaphoreSlim> semaphores = new()
    {
        Left = new SemaphoreSlim(NumberOfConcurrentThreads),
        Right = new SemaphoreSlim(NumberOfConcurrentThreads)
    };
        
    [ImportingConstructor]
    public FeedbackIndicatorManager(
        IFeedbackIndicatorMeasurement feedbackIndicatorMeasurement,
        [Instance("ServiceWrapper")] IHIConnectionManager hiConnectionManager,
        ISessionStorage sessionStorage,
        IMediumConnectionStorage mediumConnectionStorage,
        IFittingEngineEventBroker eventBrokerCallback,
        IIndicatorExecutionParameters indicatorExecutionParameters,
        FeedbackIndicatorManagerConfigurator feedbackIndicatorManagerConfigurator,
        ICommunicationState communicationState,
        [Instance(IsOptional = true)] ILogging<FeedbackIndicatorManager>? logging = null)
    {
        this.communicationState = communicationState;
        this.feedbackIndicatorMeasurement = feedbackIndicatorMeasurement;
        this.hiConnectionManager = hiConnectionManager;
        this.sessionStorage = sessionStorage;
        this.mediumConnectionStorage = mediumConnectionStorage;
        this.eventBrokerCallback = eventBrokerCallback;
        this.indicatorExecutionParameters = indicatorExecutionParameters;
        this.feedbackIndicatorManagerConfigurator = feedbackIndicatorManagerConfigurator;

        Logging = logging;

        // Both sides get the same method; the communication state passes the side as the second
        // argument.
        var executeFeedbackRiskMeasurement = new Sideable<Action<string, StrictSide>>
        {
            Left = ExecuteFeedbackRiskMeasurement,
            Right = ExecuteFeedbackRiskMeasurement
        };

        this.communicationState.Initialize(executeFeedbackRiskMeasurement);
    }

    public void StartRiskMeasurement(string fittingSessionId, bool startAsPaused)
    {
        // With no medium connection for the session nothing happens: the flags are not reset and
        // nothing is subscribed.
        if (mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnection))
        {
            StrictSide[] strictSides = { StrictSide.Left, StrictSide.Right };

            // Stopping both sides first sets both IsStopped flags, which removes the Disconnected
            // handler and unsubscribes; the handler is then added again, so a repeated start
            // leaves one handler instead of stacking them.
            strictSides.ForEach(side => StopRiskMeasurement(fittingSessionId, side));
            strictSides.ForEach(side =>
            {
                // This must come after the stop, because StopRiskMeasurement forces IsPaused to
                // false and IsStopped to true.
                communicationState.IsPaused.Assign(side, startAsPaused);
                communicationState.IsStopped.Assign(side, false);
            });

            // Subscribe for disconnect notification
            communicationState.Disconnected += CommunicationStateOnDisconnected;

            hiConnectionManager.Subscribe(mediumConnection.MediumConnectionId, communicationState);

            // A paused start keeps the subscription, but no cycle runs until
            // SetPauseRiskMeasurement is called with false and triggers ExecuteMeasurement.
            if (startAsPaused)
            {
                return;
            }

            strictSides.ForEach(side => communicationState.ExecuteMeasurement(fittingSessionId, side));
        }
    }

    /// <summary>
    /// Stops one side, but releases the shared handler and subscription only once both sides are
    /// stopped. Example: stop Left gives Left=true, Right=false, so nothing is removed; a later
    /// stop of Right gives both true, and the handler is removed and the connection is
    /// unsubscribed.
    /// </summary>
    public void StopRiskMeasurement(string fittingSessionId, StrictSide side)
    {
        if (mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnection))
        {
            communicationState.IsStopped.Assign(side, true);

            var isStopped = communicationState.IsStopped.Left && communicationState.IsStopped.Right;
            if (isStopped)
            {
                communicationState.Disconnected -= CommunicationStateOnDisconnected;
            }
            // Clearing the pause keeps a stopped side from also staying paused, since NotifyResult
            // suppresses results for paused sides.
            communicationState.IsPaused.Assign(side, false);

            if (mediumConnection != null && isStopped)
            {
                hiConnectionManager?.Unsubscribe(mediumConnection.MediumConnectionId, communicationState);
            }
        }
    }

    /// <summary>
    /// NoRisk is sent before the flag is set because NotifyResult drops results while the side is
    /// paused; in the other order the notification would be lost. Unpausing starts a fresh
    /// measurement for that side.
    /// </summary>
    public void SetPauseRiskMeasurement(string fittingSessionId, StrictSide side, bool pause)
    {
        //Notify new NoRisk if it is about to be paused. 
        if (pause)
        {
            NotifyResult(fittingSessionId, new IndicatorEventArgs { Side = side, IndicatorResult = RiskIndications.NoRisk });
        }

        communicationState.IsPaused.Assign(side, pause);

        if (pause == false)
        {
            communicationState.ExecuteMeasurement(fittingSessionId, side);
        }
    }

    /// <summary>
    /// This method will check the session storage for persisted risk.
    /// </summary>
    public bool HasPersistedRisk(string fittingSessionId, StrictSide side)
    {
        var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
        // A missing session or control state is logged and counts as no persisted risk.
        if (sessionData?.FittingControlState == null)
        {
            this.Log().Warn($"{nameof(HasPersistedRisk)}: GetSessionForRead returned invalid session for sessionId {fittingSessionId} ");
            return false;
        }
        // The path depends on the side and the active program, so a risk persisted for a different
        // program is not found.
        var path = FeedbackRiskDataObject.GetPath(side, sessionData.FittingControlState.ActiveProgram);

        // Only the presence of a value at that path counts; the stored value itself is not
        // checked.
        return sessionData.TemporaryData?.BinauralValues != null && sessionData.TemporaryData.BinauralValues.Any(b => b.Path == path);
    }
    public void ClearPersistedRisk(string fittingSessionId, StrictSide side)
    {
        // Clearing is done by persisting NoRisk for the side through the communication state.
        communicationState.PersistRisk(fittingSessionId, side, RiskIndications.NoRisk);
    }

    /// <summary>
    /// This is triggered at disconnect. Assume no risk and notify UI.
    /// Leave rest of the variables alone.
    /// </summary>
    private void CommunicationStateOnDisconnected(object? o, SideEventArgs sideEventArgs)
    {
        // This goes through NotifyResult, so a paused side gets no NoRisk notification on
        // disconnect.
        NotifyResult(sideEventArgs.FittingSessionId, new IndicatorEventArgs { IndicatorResult = RiskIndications.NoRisk, Side = sideEventArgs.Side });
    }

    /// <summary>
    /// this is the entry point for risk measurement. It is invoked through the communication state for each side.
    /// </summary>
    private void ExecuteFeedbackRiskMeasurement(string fittingSessionId, StrictSide strictSide)
    {
        // Do nothing if the side has been stopped
        if (communicationState.IsStopped.Value(strictSide))
        {
            return;
        }

        this.Log("Entering ExecuteFeedbackRiskMeasurement", strictSide);

        // A non-blocking check: if this side's permit is already held, the trigger is ignored.
        if (semaphores.Value(strictSide).CurrentCount == 0)
        {
            return;
        }

        // The permit stays held through the delay and until the delay job's Done handler decides;
        // each exit below releases it, except the retry path, which keeps it for the next delay
        // round.
        semaphores.Value(strictSide).Wait();

        // If the lookup throws, the permit is released before the exception propagates; otherwise
        // CurrentCount would stay 0 and every later trigger for this side would be ignored.
        var configuration = ReleasePermitOnError(strictSide, () => feedbackIndicatorManagerConfigurator.GetConfiguration());
        var delayMs = configuration.PostExecutionDelayMs;
            

        ScheduleJobBase<EventArgs> delayJob = new DelayJob(fittingSessionId, delayMs);

        // Uses the same release-on-throw wrapper; a null result is released and returned
        // separately just below.
        var parameters = ReleasePermitOnError(strictSide, () => indicatorExecutionParameters.GetParameters(fittingSessionId, strictSide));
        if (parameters == null)
        {
            // got no parameters, cannot do anything
            semaphores.Value(strictSide).Release();
            return;
        }

        this.Log($"Parameters GainlimitOff:{parameters.GainLimitOff} FB-shield on:{parameters.FeedbackShieldOn} Has measurement:{parameters.HasFeedbackMeasurement} IsMuted:{parameters.IsMuted} ", strictSide);
            
        // The job is created now but runs only after the delay and the connection checks pass.
        ScheduleJobBase<IndicatorEventArgs> indicatorMeasurementJob =
            new IndicatorMeasurementJob(fittingSessionId, parameters, strictSide, feedbackIndicatorMeasurement);

        // The result is dropped if the side was paused while the job ran; otherwise it is sent
        // first and then persisted.
        indicatorMeasurementJob.Done += (_, eventArgs) =>
        {

            if (communicationState.IsPaused.Value(strictSide))
            {
                return;
            }

            this.Log($"Sending result {eventArgs.IndicatorResult} to the UI", strictSide);

            NotifyResult(fittingSessionId, new IndicatorEventArgs
            {
                IndicatorResult = eventArgs.IndicatorResult,
                Side = strictSide
            });

            communicationState.PersistRisk(fittingSessionId, strictSide, eventArgs.IndicatorResult);
        };

        delayJob.Done += (_, _) =>
        {
            // There are three outcomes: run the measurement, wait another delay, or give up.
            var canExecuteIndicatorMeasurementJob = CanExecuteIndicatorMeasurementJob(fittingSessionId, strictSide, out var shouldRetry);

            if (canExecuteIndicatorMeasurementJob)
            {
                // The permit is released before Execute, so the measurement itself runs outside
                // the semaphore and the next trigger for this side can start a new cycle.
                semaphores.Value(strictSide).Release();
                this.Log("Delay finished ... now executing measurement", strictSide);
                indicatorMeasurementJob.Execute();
                return;
            }
            // Retry happens only when the instrument is connected but persistence is not OK; the
            // delay runs again with the permit still held, and this repeats for as long as that
            // state lasts.
            if (shouldRetry)
            {
                delayJob.Execute();
                return;
            }

            semaphores.Value(strictSide).Release();
        };

        delayJob.Execute();
    }

    private T ReleasePermitOnError<T>(StrictSide side, Func<T> lookup)
    {
        try
        {
            return lookup();
        }
        catch
        {
            semaphores.Value(side).Release();
            throw;
        }
    }

    /// <summary>
    /// Returns false with shouldRetry false when the side is paused, has no medium connection, or
    /// is not connected. Example: connected with PersistenceStatus not PersistenceOk gives false
    /// with shouldRetry true; connected with PersistenceOk gives true.
    /// </summary>
    private bool CanExecuteIndicatorMeasurementJob(string fittingSessionId, StrictSide side, out bool shouldRetry)
    {
        shouldRetry = false;

        if (communicationState.IsPaused.Value(side))
        {
            // don't do anything if the measurement has been set to pause
            return false;
        }

        // get the medium connection id and communication port
        if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnection))
        {
            return false;
        }

        var instrumentConnectionState = mediumConnection.ConnectionState.Value(side);
        if (instrumentConnectionState == null || instrumentConnectionState.ConnectionStatus !=
            InstrumentConnectionStatus.InstrumentConnected)
        {
            return false;
        }

        if (instrumentConnectionState.PersistenceStatus != InstrumentPersistenceStatus.PersistenceOk)
        {
            shouldRetry = true;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Nothing is sent while the side is paused. Broker exceptions are logged and swallowed, so a
    /// failing UI callback does not break the job's Done handler or the disconnect handler.
    /// </summary>
    private void NotifyResult(string? fittingSessionId, IndicatorEventArgs args)
    {
        try
        {
            if (communicationState.IsPaused.Value(args.Side) == false)
            {
                eventBrokerCallback?.FeedbackIndicatorChanged(fittingSessionId, args.IndicatorResult, args.Side);
            }
        }
        catch (Exception ex)
        {
            this.Log().Error("Feedback indicator failed to notify the UI", ex);
        }
    }

    /// <summary>
    /// With no side the message gets only the prefix. With two sides both are listed; any other
    /// count shows only the first side, e.g. Log("x", Left) gives "Feedback Indicator: Sides: Left
    /// Message: x".
    /// </summary>
    private void Log(string text, params StrictSide[] side)
    {
        if (!side.Any())
        {
            this.Log().Debug("Feedback Indicator: " + text);
            return;
        }

        switch (side.Length)
        {
            case 2:
                this.Log().Debug($"Feedback Indicator: Sides: {side[0]}, {side[1]} Message: {text}");
                break;
            default:
                this.Log().Debug($"Feedback Indicator: Sides: {side[0]} Message: {text}");
                break;
        }
    }

    #region Implementation of IDisposable

    private bool isDisposed;

    /// <inheritdoc />
    public void Dispose()
    {
        // A repeated Dispose does nothing.
        if (isDisposed)
        {
            return;
        }
        isDisposed = true;
        semaphores.Left?.Dispose();
        semaphores.Right?.Dispose();
    }

    #endregion
}
