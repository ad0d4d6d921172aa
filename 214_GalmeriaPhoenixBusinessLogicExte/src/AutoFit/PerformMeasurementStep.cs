/*
 * Runs one REM measurement step through the REM system manager. The measurement type chooses
 * between a single unaided activity and a loop over the configured input levels for aided or
 * manual measurements. Every supported type first publishes RemSystemBusy. Each measurement then
 * follows the same order: a committed session transaction records what is being measured,
 * listeners learn which response curves changed, the context's auto-reset event is reset, the
 * activity is started and the event is held, and a second transaction clears the state. Derived
 * classes supply the procedure and the hooks that read and update session data inside the first
 * transaction.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

/// <summary>
/// Each instance holds one fitting session id, one REM session id and one configuration, so it
/// describes a single step for a single session pair.
/// </summary>
internal abstract class PerformMeasurementStep : IMeasurementStep
{
    /// <summary>
    /// The dependencies are Lazy and are resolved through Value where they are used, so a service
    /// is not created on a path that never calls it.
    /// </summary>
    private readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;
    private readonly Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor;
    private readonly Lazy<IRemSystemManager> remSystemManager;
    private readonly Lazy<IFittingEngineEventBroker> eventBroker;
    private readonly Lazy<ISessionStorage> sessionStorage;
    private readonly Lazy<IActionQueue> actionQueue;
    private readonly Lazy<ITargetSource> targetSource;
    /// <summary>
    /// Set at construction and switched on in Perform; it is separate from config.MeasurementType,
    /// which only feeds the activity type and duration.
    /// </summary>
    private readonly MeasurementType measurementType;
    private readonly RemMeasurementConfiguration config;
    private readonly string remSessionId;
    private readonly string fittingSessionId;
    /// <summary>
    /// Supplies the auto-reset event that this class resets and holds around each activity, and the
    /// ShouldMeasurementBeCanceled flag it checks in order to abort.
    /// </summary>
    private readonly IMeasurementContext context;

    /// <summary>
    /// Used three ways: converted to the REM activity type for every configuration, turned into the
    /// AutoFit procedure that filters targets, and compared with InsertionGain to pick the kind of
    /// target sent to the device.
    /// </summary>
    protected abstract RemProcedure RemProcedure { get; }

    /// <summary>
    /// Called inside the first transaction of each aided or manual measurement. Its result matters
    /// only for the BeforeAdjustment origin, where levels missing from it get no device activity.
    /// </summary>
    protected abstract int[] GetInitialMeasurementInputLevels(SessionData sessionData);

    /// <summary>
    /// Runs in the same transaction after the new aided measuring data has been written and before
    /// the initial input levels are read, so both hooks see this measurement's state.
    /// </summary>
    protected abstract void UpdatedPreviousMeasurement(SessionData sessionData);

    protected PerformMeasurementStep(Lazy<IMeasurementDataAccessor> measurementDataAccessor,
        Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor,
        Lazy<IRemSystemManager> remSystemManager,
        Lazy<IFittingEngineEventBroker> eventBroker,
        Lazy<ISessionStorage> sessionStorage,
        Lazy<IActionQueue> actionQueue,
        Lazy<ITargetSource> targetSource,
        string fittingSessionId,
        string remSessionId,
        RemMeasurementConfiguration config,
        IMeasurementContext context,
        MeasurementType type)
    {
        this.measurementDataAccessor = measurementDataAccessor;
        this.remDeviceStateDataAccessor = remDeviceStateDataAccessor;
        this.remSystemManager = remSystemManager;
        this.eventBroker = eventBroker;
        this.sessionStorage = sessionStorage;
        this.actionQueue = actionQueue;
        this.targetSource = targetSource;
        this.fittingSessionId = fittingSessionId;
        this.remSessionId = remSessionId;
        this.config = config;
        this.context = context;
        this.measurementType = type;
    }

    /// <summary>
    /// A type with no case throws before any event is published, so no busy state is announced for
    /// it.
    /// </summary>
    public void Perform()
    {
        switch (this.measurementType)
        {
            case MeasurementType.Unaided:
                this.eventBroker.Value.MeasurementStateChanged(this.fittingSessionId, RemMeasurementState.RemSystemBusy.ToXmlString());
                this.PerformUnaided();
                break;
            case MeasurementType.Manual:
                this.eventBroker.Value.MeasurementStateChanged(this.fittingSessionId, RemMeasurementState.RemSystemBusy.ToXmlString());
                this.PerformManualMeasurements();
                break;
            case MeasurementType.AidedBeforeAdjustment:
                this.eventBroker.Value.MeasurementStateChanged(this.fittingSessionId, RemMeasurementState.RemSystemBusy.ToXmlString());
                this.PerformAidedAutomaticMeasurements(AidedMeasurementOrigin.BeforeAdjustment);
                break;
            case MeasurementType.AidedAfterAdjustment:
                this.eventBroker.Value.MeasurementStateChanged(this.fittingSessionId, RemMeasurementState.RemSystemBusy.ToXmlString());
                this.PerformAidedAutomaticMeasurements(AidedMeasurementOrigin.AfterAdjustment);
                break;
            default:
                throw new InvalidOperationException($"Measurement type {this.measurementType} is not supported");
        }
    }

    /// <summary>
    /// Measures only the first configured input level. FirstOrDefault gives 0 when no level is
    /// configured, and that 0 is used as the input level and converted into the curve index.
    /// </summary>
    protected virtual void PerformUnaided()
    {
        SessionHelpers.CommitTransaction(
            this.sessionStorage,
            this.actionQueue,
            this.fittingSessionId,
            tx =>
            {
                // Marks the configured sides as in progress in its own committed transaction
                // before the device is started.
                this.measurementDataAccessor.Value.SetMeasuringState(
                    tx.Session,
                    new AutoFitMeasuringState
                    {
                        SidesInProgress = this.config.Side.HasSides(),
                    });
            });

        var inputLevel = this.config.InputLevels.FirstOrDefault();
        var measurementCurveIndex = inputLevel.ConvertToMeasurementCurveIndex();
        // Unaided activities use SignalType.NONE, unlike the speech signals of aided and manual
        // runs; GetMeasurementMethod reads the session again here.
        var configuration = new RemActivityConfiguration
        {
            ActivitySide = this.config.Side,
            ActivityType = this.RemProcedure.ConvertToRemActivityType(this.config.MeasurementType),
            SignalType = SignalType.NONE,
            Duration = this.config.MeasurementType.ToMeasurementDuration(),
            InputLevel = inputLevel,
            MeasurementCurveIndex = measurementCurveIndex,
            MeasurementEnvironment = this.GetMeasurementMethod().ToMeasurementEnvironment()
        };

        // Resetting before the start clears any signal left over from an earlier activity, so Hold
        // is paired with this activity's own signal.
        this.context.MeasurementAutoResetEvent.Reset();
        this.remSystemManager.Value.StartRemActivity(this.remSessionId, configuration);
        this.context.MeasurementAutoResetEvent.Hold();

        // Writing a fresh default state clears the sides in progress once Hold returns; this path
        // checks no cancellation flag.
        SessionHelpers.CommitTransaction(
            this.sessionStorage,
            this.actionQueue,
            this.fittingSessionId,
            tx =>
            {
                this.measurementDataAccessor.Value.SetMeasuringState(
                    tx.Session,
                    new AutoFitMeasuringState());
            });
    }

    /// <summary>
    /// Runs one full PerformMeasurement per input level, in configured order. No cancellation check
    /// comes before each level, so an abort surfaces only from the check inside PerformMeasurement
    /// after a measurement.
    /// </summary>
    private void PerformAidedAutomaticMeasurements(AidedMeasurementOrigin aidedMeasurementOrigin)
    {
        var inputLevels = this.config.InputLevels.ToArray();
        // The local functions below capture this variable, not its value, so they read the count
        // at the moment PerformMeasurement calls them.
        var measurementsCounter = 0;

        foreach (var inputLvl in inputLevels)
        {
            measurementsCounter++;
            var configuration = new RemActivityConfiguration
            {
                ActivitySide = this.config.Side,
                ActivityType = this.RemProcedure.ConvertToRemActivityType(this.config.MeasurementType),
                Duration = this.config.MeasurementType.ToMeasurementDuration(),
                InputLevel = inputLvl,
                MeasurementCurveIndex = inputLvl.ConvertToMeasurementCurveIndex(),
                SignalType = SignalType.SPEECH,
                MeasurementEnvironment = this.GetMeasurementMethod().ToMeasurementEnvironment()
            };

            // True only for AfterAdjustment on the last level. With levels 50, 65 and 80, the
            // counter is 3 on the third pass and equals the count of 3.
            bool isLastMeasurementInFlowCheck()
            {
                return aidedMeasurementOrigin == AidedMeasurementOrigin.AfterAdjustment &&
                       measurementsCounter == inputLevels.Count();
            }

            // Compares by value with the first level, so a later repeat of that level also returns
            // true.
            bool refreshInitialCheck()
            {
                return aidedMeasurementOrigin == AidedMeasurementOrigin.AfterAdjustment &&
                       inputLvl == inputLevels.First();
            }

            // For After Adj measurement, target curve must be sent directly before performing a measurement
            if (aidedMeasurementOrigin == AidedMeasurementOrigin.AfterAdjustment)
            {
                this.SendTargetsToRemSystem(inputLvl, configuration);
            }

            // BeforeAdjustment runs send no targets in this method; whether the device measures at
            // all is then decided by the initial input levels.
            this.PerformMeasurement(this.fittingSessionId, this.remSessionId, configuration, aidedMeasurementOrigin, isLastMeasurementInFlowCheck, refreshInitialCheck);
        }
    }

    /// <summary>
    /// Unlike the aided loop, targets are sent before every level and cancellation is checked at
    /// the start of each pass, so an abort requested between levels stops before the next target is
    /// sent.
    /// </summary>
    private void PerformManualMeasurements()
    {
        var inputLevels = this.config.InputLevels.ToArray();
        var measurementsCounter = 0;

        foreach (var inputLvl in inputLevels)
        {
            measurementsCounter++;
            // Level 90 alone uses SPEECH_LP1000MAX; every other level uses plain SPEECH.
            var configuration = new RemActivityConfiguration
            {
                ActivitySide = this.config.Side,
                ActivityType = this.RemProcedure.ConvertToRemActivityType(this.config.MeasurementType),
                Duration = this.config.MeasurementType.ToMeasurementDuration(),
                InputLevel = inputLvl,
                MeasurementCurveIndex = inputLvl.ConvertToMeasurementCurveIndex(),
                SignalType = inputLvl == 90 ? SignalType.SPEECH_LP1000MAX : SignalType.SPEECH,
                MeasurementEnvironment = this.GetMeasurementMethod().ToMeasurementEnvironment()
            };

            // Tied to no origin, so the final level of every manual run is flagged as last in the
            // flow.
            bool isLastMeasurementInFlowCheck()
            {
                return measurementsCounter == inputLevels.Count();
            }

            // Manual runs never refresh the initial curves, so only the aided target and
            // measurement curves are reported.
            bool refreshInitialCheck()
            {
                return false;
            }

            if (this.context.ShouldMeasurementBeCanceled)
            {
                throw new MeasurementStepAbortedException(nameof(PerformMeasurementStep));
            }

            this.SendTargetsToRemSystem(inputLvl, configuration);
            this.PerformMeasurement(this.fittingSessionId, this.remSessionId, configuration, AidedMeasurementOrigin.Manual, isLastMeasurementInFlowCheck, refreshInitialCheck);
        }
    }

    /// <summary>
    /// Splits one measurement into phases whose order matters. Session state is written and
    /// committed before listeners are notified and before the device starts, and the closing
    /// transaction runs only if no cancellation was requested.
    /// </summary>
    private void PerformMeasurement(string fittingSessionId,
        string remSessionId,
        RemActivityConfiguration activityConfiguration,
        AidedMeasurementOrigin aidedMeasurementOrigin,
        Func<bool> isLastMeasurementInFlowCheck,
        Func<bool> refreshInitialCheck)
    {
        // Assigned inside the transaction lambda, because the hook needs the transaction's
        // session; the captured local carries the result out.
        var initialInputLevels = Array.Empty<int>();

        SessionHelpers.CommitTransaction(
            this.sessionStorage,
            this.actionQueue,
            fittingSessionId,
            tx =>
            {
                // isLastMeasurementInFlowCheck is evaluated here, inside the transaction, so it
                // sees the loop counter of the current pass.
                this.SetAidedMeasuringDataInSession(tx.Session, activityConfiguration, aidedMeasurementOrigin, isLastMeasurementInFlowCheck());
                this.UpdatedPreviousMeasurement(tx.Session);
                initialInputLevels = this.GetInitialMeasurementInputLevels(tx.Session);
            });

        // Fired after the commit, so listeners that read the session see the new measuring state;
        // refreshInitialCheck is evaluated at this point.
        this.FireResponseChangedEvent(fittingSessionId, refreshInitialCheck(), activityConfiguration.ActivitySide);

        // If no initial before adj measurement is needed skip the measurement
        if (aidedMeasurementOrigin != AidedMeasurementOrigin.BeforeAdjustment ||
            initialInputLevels.Contains(activityConfiguration.InputLevel))
        {
            // Same reset, start and hold order as in PerformUnaided.
            this.context.MeasurementAutoResetEvent.Reset();
            this.remSystemManager.Value.StartRemActivity(remSessionId, activityConfiguration);
            this.context.MeasurementAutoResetEvent.Hold();
        }

        // Checked after the wait, even when the device was skipped; throwing here leaves the
        // closing transaction unrun.
        if (this.context.ShouldMeasurementBeCanceled)
        {
            throw new MeasurementStepAbortedException(nameof(PerformMeasurementStep));
        }

        SessionHelpers.CommitTransaction(
            this.sessionStorage,
            this.actionQueue,
            fittingSessionId,
            tx =>
            {
                // Only the current measurement origin goes back to None; the measuring state and
                // the last-in-flow flag written earlier keep their values.
                this.measurementDataAccessor.Value.SetCurrentReagMeasurement(tx.Session, AidedMeasurementOrigin.None);
            });
    }

    /// <summary>
    /// Both sides receive the same array instance, and a side that is not in the activity gets
    /// null.
    /// </summary>
    private void FireResponseChangedEvent(string fittingSessionId, bool refreshInitial, IEnumerable<StrictSide> sides)
    {
        // Every changed curve is reported for program slot P3 only.
        ChangedResponseCurve[] AssignCurveData(CurveType[] curveType)
        {
            return curveType
                .Select(curve => new ChangedResponseCurve { CurveType = curve, Programs = new[] { ProgramSlot.P3 } })
                .ToArray();
        }

        // when refreshInitial is true, we want to overwrite previous DataPoints with updated values
        var curveChanges = refreshInitial
            ? AssignCurveData(
                new[] { CurveType.AidedTargetCurve, CurveType.AidedMeasurementCurve, CurveType.InitialAidedMeasurementCurve, CurveType.TinnitusInitialAidedResponse, CurveType.TinnitusInitialAidedMeasurement, CurveType.TinnitusTargetCurve, })
            : AssignCurveData(
            new[] { CurveType.AidedTargetCurve, CurveType.AidedMeasurementCurve });

        this.eventBroker.Value.ResponseChanged(
            fittingSessionId,
            new Sideable<ChangedResponseCurve[]>
            {
                Left = sides.Contains(StrictSide.Left) ? curveChanges : null,
                Right = sides.Contains(StrictSide.Right) ? curveChanges : null
            });
    }

    /// <summary>
    /// Only aided measurements carry aided data; any other activity type throws before the session
    /// is touched.
    /// </summary>
    private void SetAidedMeasuringDataInSession(
        SessionData sessionData,
        RemActivityConfiguration configuration,
        AidedMeasurementOrigin aidedMeasurementOrigin,
        bool isLastMeasurementInFlow)
    {
        if (configuration.ActivityType != RemActivityType.AutoAidedMeasurement &&
            configuration.ActivityType != RemActivityType.ManualAidedMeasurement)
        {
            throw new ArgumentOutOfRangeException(nameof(configuration), "Invalid configuration.ActivityType");
        }

        // Each measured side gets its own entry with the same input level and origin; a side that
        // is not measured stays null.
        var state = new AutoFitMeasuringState
        {
            SidesInProgress = configuration.ActivitySide.HasSides(),
            AidedMeasuringData = new Sideable<AidedMeasuringData>
            {
                Left = configuration.ActivitySide.Contains(StrictSide.Left)
                    ? new AidedMeasuringData
                    {
                        InputLevel = configuration.InputLevel,
                        AidedMeasurementOrigin = aidedMeasurementOrigin
                    }
                    : null,
                Right = configuration.ActivitySide.Contains(StrictSide.Right)
                    ? new AidedMeasuringData
                    {
                        InputLevel = configuration.InputLevel,
                        AidedMeasurementOrigin = aidedMeasurementOrigin
                    }
                    : null
            },
        };

        // Three writes to one session: the measuring state, the current origin that
        // PerformMeasurement's closing transaction later resets to None, and the last-in-flow
        // flag.
        this.measurementDataAccessor.Value.SetMeasuringState(sessionData, state);
        this.measurementDataAccessor.Value.SetCurrentReagMeasurement(sessionData, aidedMeasurementOrigin);
        this.measurementDataAccessor.Value.SetIsLastMeasurementInAutomaticFlow(sessionData, isLastMeasurementInFlow);
    }

    /// <summary>
    /// Reads the session anew on each call, outside any transaction, so each configuration built in
    /// a loop picks up the method stored at that moment.
    /// </summary>
    private MeasurementMethod GetMeasurementMethod()
    {
        var sessionData = this.sessionStorage.Value.GetSessionForRead(this.fittingSessionId);
        return this.remDeviceStateDataAccessor.Value.GetMeasurementMethod(sessionData);
    }

    /// <summary>
    /// The config parameter is the activity configuration and hides the field of the same name;
    /// only its sides are used here.
    /// </summary>
    private void SendTargetsToRemSystem(
        int inputLevel,
        RemActivityConfiguration config)
    {
        var sessionData = this.sessionStorage.Value.GetSessionForRead(this.fittingSessionId);

        var targets = this.targetSource.Value.GetRemTargets(sessionData);
        // With no targets in the session, nothing is sent for any side, and the caller still goes
        // on to measure.
        if (targets == null)
        {
            return;
        }

        var rationale = this.targetSource.Value.GetSelectedRationale(sessionData);

        foreach (var side in config.ActivitySide)
        {
            // SingleOrDefault throws if more than one target matches the side, level and
            // procedure; when none matches, that side is skipped.
            var target = targets
                .OfSide(side)
                .OfLevelValue(inputLevel)
                .OfProcedure(this.RemProcedure.ToAutoFitProcedure())
                .SingleOrDefault();

            if (target != null)
            {
                // The target's kind: the insertion-gain procedure's targets are gains, the speech mapping's responses.
                this.remSystemManager.Value.SetTargetCurve(
                    remSessionId,
                    target.ToRemTarget(inputLevel, rationale.Source == AutoFitTargetSource.Prescribed),
                    this.RemProcedure == RemProcedure.InsertionGain ? RemActivityType.TargetInsertionGain : RemActivityType.TargetResponse,
                    rationale.Name,
                    inputLevel.ConvertToMeasurementCurveIndex());
            }
        }
    }
}
