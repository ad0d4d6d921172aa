/*
 * Runs tube calibration for an auto-fit session: it works out which sides may start or stop,
 * starts a REM measurement activity, and later records the calibration the REM system returns.
 * StartTubeCalibration clears old calibration for the chosen sides and marks them in progress
 * inside one session write transaction. It then raises a state-changed event and starts the REM
 * activity. RequestTubeCalibration or FinalizeCalibrationActivity then mark sides as acquired and
 * publish acquisition dates. All session reads and writes go through the calibration data
 * accessor, and all notifications go through the fitting engine event broker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
// using Galmeria.Phoenix.BusinessLogic.SessionStorage.Extensions;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Extensions;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;

// using Galmeria.Phoenix.BusinessLogic.Extensions;

[Export(typeof(ICalibrationCore), IsSingleton = true)]
internal class CalibrationCore : ICalibrationCore, ILoggable
{
    /// <summary>
    /// Every dependency is wrapped in Lazy and resolved through .Value on first use, not at
    /// construction.
    /// </summary>
    private readonly Lazy<ICalibrationDataAccessor> calibrationDataAccessor;
    private readonly Lazy<ISessionStorage> sessionStorage;
    private readonly Lazy<IRemConnectionStorage> remConnectionStorage;
    private readonly Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor;
    private readonly Lazy<IFittingEngineEventBroker> eventBroker;
    private readonly Lazy<IRemSystemManager> remSystemManager;
    private readonly Lazy<IAutoFitGainLogger> gainLogger;
    private readonly Lazy<ILogging<CalibrationCore>> logging;

    /// <summary>
    /// The logger is optional, so this yields null when none was injected.
    /// </summary>
    public ILogging Logging => logging?.Value;

    [ImportingConstructor]
    internal CalibrationCore(
        Lazy<ICalibrationDataAccessor> calibrationDataAccessor,
        Lazy<ISessionStorage> sessionStorage,
        Lazy<IRemConnectionStorage> remConnectionStorage,
        Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor,
        Lazy<IFittingEngineEventBroker> eventBroker,
        Lazy<IRemSystemManager> remSystemManager,
        Lazy<IAutoFitGainLogger> gainLogger,
        [Instance(IsOptional = true)] Lazy<ILogging<CalibrationCore>> logging = null)
    {
        this.calibrationDataAccessor = calibrationDataAccessor;
        this.sessionStorage = sessionStorage;
        this.remConnectionStorage = remConnectionStorage;
        this.remDeviceStateDataAccessor = remDeviceStateDataAccessor;
        this.eventBroker = eventBroker;
        this.remSystemManager = remSystemManager;
        this.gainLogger = gainLogger;
        this.logging = logging;
    }

    /// <inheritdoc />
    public StrictSide[] CanStartTubeCalibration(string fittingSessionId)
    {
        // Sides are added only when the session has a REM connection; otherwise the result is an
        // empty array. For example, a connected REM with only the right instrument connected gives
        // [Right].
        List<StrictSide> sidesThatAreCalibratable = new List<StrictSide>();
        if (calibrationDataAccessor.Value.IsConnectedToRem(fittingSessionId))
        {
            Sideable<bool> instrumentConnections = calibrationDataAccessor.Value.AreInstrumentsConnected(fittingSessionId);
            if (instrumentConnections.Left)
            {
                sidesThatAreCalibratable.Add(StrictSide.Left);
            }
            if (instrumentConnections.Right)
            {
                sidesThatAreCalibratable.Add(StrictSide.Right);
            }
        }
        return sidesThatAreCalibratable.ToArray();
    }

    /// <inheritdoc />
    public StrictSide[] CanStopTubeCalibration(string fittingSessionId)
    {
        // Works from a read-only session: the result comes from the stored measuring state, not
        // from the devices.
        SessionData sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
        return GetSidesForWhichMeasurementIsProgress(sessionData);
    }

    /// <inheritdoc />
    public void StartTubeCalibration(string fittingSessionId, StrictSide[] sidesToCalibrate)
    {
        // The request is built before the connection check. Its measurement environment comes from
        // a separate read-only session lookup in GetMeasurementMethod.
        RemActivityConfiguration request = new RemActivityConfiguration
        {
            ActivitySide = sidesToCalibrate,
            ActivityType = RemActivityType.Measurement,
            SignalType = SignalType.Measurement,
            MeasurementEnvironment = AutoFitConverter.ToMeasurementEnvironment(GetMeasurementMethod(fittingSessionId))
        };
        
        // Sets true for each requested side; a side that was not requested keeps the value a new
        // Sideable<bool> starts with. For example, sidesToCalibrate [Left] sets only Left to true.
        Sideable<bool> sidesThatPassed = new Sideable<bool>();
        foreach (StrictSide side in sidesToCalibrate)
        {
            sidesThatPassed.Assign(side, true);
        }

        // Without a REM connection id, the method logs and returns before any session change,
        // event or REM call.
        if (!remConnectionStorage.Value.TryFindRemConnectionId(fittingSessionId, out string remSessionId))
        {
            this.Log().Error("StartTubeCalibration ignored. Rem session id:{0} for fitting session id:{1} doesn't exist", remSessionId, fittingSessionId);
            return;
        }

        // The clear and the in-progress state are committed together before the event and the REM
        // start. So the stored state already marks the sides in progress when those run.
        using (ISessionDataTransaction transaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
        {
            SessionData sessionData = transaction.Session;
            // ClearCalibration also raises a ResponseChanged event while the transaction is still
            // open.
            ClearCalibration(sessionData, sidesToCalibrate);
            calibrationDataAccessor.Value.SetMeasuringState(sessionData, new AutoFitMeasuringState() { SidesInProgress = sidesThatPassed });
            transaction.Commit();
        }
        eventBroker.Value.MeasurementStateChanged(fittingSessionId, RemMeasurementState.MeasurementInProgress.ToXmlString(), null);
        remSystemManager.Value.StartRemActivity(remSessionId, request);
    }

    /// <inheritdoc />
    public void RequestTubeCalibration(SessionData sessionData, string remSessionId)
    {
        // The sides kept are those whose calibration is non-null and has a non-empty spectrum.
        // These sides alone get acquired flags and trigger the events below.
        Sideable<RemCalibration> remCalibration = remSystemManager.Value.RequestCalibration(remSessionId);
        StrictSide[] sides = remCalibration
            .SidesWhere(x => x != null && !x.CalibrationSpectrum.IsNullOrEmpty())
            .ToArray();

        // The curve is saved for every side of the converted data, not only the filtered sides.
        SaveTubeCalibrationCurve(sessionData, remCalibration.ToSideableRemData());

        ChangedResponseCurve changedResponseCurve = new ChangedResponseCurve
        {
            CurveType = CurveType.AutoFitCalibration,
            Programs = [ProgramSlot.Third]
        };
        
        // Only sides with a usable spectrum are flagged as acquired.
        SetIsCalibrationAcquired(sessionData, sides);
        
        // Gain is logged for every side in the instrument selection, whether or not that side
        // returned calibration.
        StrictSide[] processedSides = sessionData.InstrumentSelection.StrictSides().ToArray();
        LogSimulatedGain(sessionData, processedSides);

        // The response-changed event and the dates run only when at least one side has a spectrum.
        // The event still reports both sides.
        if (sides.Any())
        {
            eventBroker.Value.ResponseChanged(sessionData.SessionId,
                new Sideable<ChangedResponseCurve[]> { Left = [changedResponseCurve], Right = [changedResponseCurve] });
            // Dates come from the REM measurement dates; a side with no calibration object gets
            // null.
            Sideable<DateTime?> acquiredDates = new Sideable<DateTime?>()
            {
                Left = remCalibration.Left?.MeasurementDate, 
                Right = remCalibration.Right?.MeasurementDate
            };
            SetAcquiredCalibrationDate(sessionData, acquiredDates);
            eventBroker.Value.AutoFitCalibrationDataAcquired(sessionData.SessionId, acquiredDates);
        }
    }

    /// <inheritdoc />
    public void FinalizeCalibrationActivity(SessionData sessionData, StrictSide[] activitySides)
    {
        // Unlike RequestTubeCalibration, this path publishes the dates but does not store them
        // through SetAcquiredCalibrationDate.
        SetIsCalibrationAcquired(sessionData, activitySides);
        LogSimulatedGain(sessionData, activitySides);

        // Each side in activitySides gets the current local time and any other side gets null. For
        // example, [Right] yields Left null and Right now.
        Sideable<DateTime?> acquiredDates = new Sideable<DateTime?>()
        {
            Left = !activitySides.Contains(StrictSide.Left) ? null: DateTime.Now,
            Right = !activitySides.Contains(StrictSide.Right) ? null : DateTime.Now
        };
        
        eventBroker.Value.AutoFitCalibrationDataAcquired(sessionData.SessionId, acquiredDates);
    }

    /// <inheritdoc />
    public void ResetCalibrationData(SessionData sessionData)
    {
        // The procedure is read once. The acquired flags are then reset to a new Sideable, and
        // calibration for that procedure is cleared on every StrictSide value.
        AutoFitProcedure procedure = AutoFitConverter.ToAutoFitProcedure(calibrationDataAccessor.Value.GetRemProcedure(sessionData));
        calibrationDataAccessor.Value.SetDefaultIsCalibrationAcquired(sessionData);
        foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
        {
            calibrationDataAccessor.Value.ClearCalibration(sessionData, side, procedure);
        }
    }

    /// <inheritdoc />
    public Sideable<bool> IsCalibrationAcquired(SessionData sessionData)
    {
        return calibrationDataAccessor.Value.IsCalibrationAcquired(sessionData);
    }
    
    /// <inheritdoc />
    public void SaveTubeCalibrationCurve(SessionData sessionData, Sideable<RemData> remData)
    {
        calibrationDataAccessor.Value.SaveTubeCalibrationCurve(sessionData, remData);
    }

    public Sideable<DateTime?> GetAcquiredCalibratanionDates(SessionData sessionData)
    {
        return calibrationDataAccessor.Value.GetAcquiredCalibrationDates(sessionData);
    }

    /// <summary>
    /// For each side, the stored spectrum is cleared for the session's current procedure and the
    /// acquired flag is set to false. Afterwards one ResponseChanged event reports the
    /// AutoFitCalibration curve on the third program slot for both sides.
    /// </summary>
    private void ClearCalibration(SessionData sessionData, StrictSide[] sidesToCalibrate)
    {
        AutoFitProcedure procedure = AutoFitConverter.ToAutoFitProcedure(calibrationDataAccessor.Value.GetRemProcedure(sessionData));
        foreach (StrictSide side in sidesToCalibrate)
        {
            calibrationDataAccessor.Value.ClearCalibration(sessionData, side, procedure);
            calibrationDataAccessor.Value.SetIsCalibrationAcquired(sessionData, false, side);
        }

        eventBroker.Value.ResponseChanged(sessionData.SessionId, 
            new Sideable<ChangedResponseCurve[]>
            {
                Left = [new ChangedResponseCurve { CurveType = CurveType.AutoFitCalibration, Programs = [ProgramSlot.Third] }],
                Right = [new ChangedResponseCurve { CurveType = CurveType.AutoFitCalibration, Programs = [ProgramSlot.Third] }]
            });
    }

    /// <summary>
    /// Converts the stored SidesInProgress flags into an array, with Left ahead of Right when both
    /// are set.
    /// </summary>
    private StrictSide[] GetSidesForWhichMeasurementIsProgress(SessionData sessionData)
    {
        List<StrictSide> sides = new List<StrictSide>();
        AutoFitMeasuringState state = calibrationDataAccessor.Value.GetMeasuringState(sessionData);
        if (state.SidesInProgress.Left)
        {
            sides.Add(StrictSide.Left);
        }

        if (state.SidesInProgress.Right)
        {
            sides.Add(StrictSide.Right);
        }

        return sides.ToArray();
    }

    /// <summary>
    /// Only ever sets flags to true. The accessor ignores the call if the flag object was never
    /// initialised.
    /// </summary>
    private void SetIsCalibrationAcquired(SessionData sessionData, StrictSide[] sides)
    {
        foreach (StrictSide side in sides)
        {
            calibrationDataAccessor.Value.SetIsCalibrationAcquired(sessionData, true, side);
        }
    }
    
    private void SetAcquiredCalibrationDate(SessionData sessionData, Sideable<DateTime?> acquiredDate)
    {
        calibrationDataAccessor.Value.SetAcquiredCalibrationDate(sessionData, acquiredDate);
    }

    /// <summary>
    /// Runs only when the "AutoFitManager" log sensor is enabled. It then logs the simulated gain
    /// and the end map for each side under a fixed label.
    /// </summary>
    private void LogSimulatedGain(SessionData sessionData, StrictSide[] activitySides)
    {
        if (this.Log().IsSensorEnabled("AutoFitManager"))
        {
            foreach (StrictSide side in activitySides)
            {
                gainLogger.Value.LogSimulatedGain(sessionData, side, "before REUG measured");
                gainLogger.Value.LogEndMap(sessionData, side, "before REUG measured");
            }
        }
    }
    
    /// <summary>
    /// Opens its own read-only session, separate from any write transaction the caller may hold.
    /// </summary>
    private MeasurementMethod GetMeasurementMethod(string fittingSessionId)
    {
        SessionData sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
        return remDeviceStateDataAccessor.Value.GetMeasurementMethod(sessionData);
    }
}
