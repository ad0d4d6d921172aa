/*
 * Prepares the fitting session for an aided measurement run. It clears stored results for the
 * configured sides and sets the matching in-progress flag, all inside one committed session
 * transaction. What is cleared depends on the gain adjustment mode and on the AutoFit procedure
 * read from the session's REM device state.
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
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

internal class PrepareSessionStateForAidedMeasurementStep : ILoggable, IMeasurementStep
{
    private readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;
    private readonly Lazy<ISessionStorage> sessionStorage;
    private readonly Lazy<IActionQueue> actionQueue;
    private readonly Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor;
    private readonly string fittingSessionId;
    private readonly RemMeasurementConfiguration config;

    public ILogging Logging { get; private set; }

    public PrepareSessionStateForAidedMeasurementStep(
        Lazy<IMeasurementDataAccessor> measurementDataAccessor,
        Lazy<ISessionStorage> sessionStorage,
        Lazy<IActionQueue> actionQueue,
        Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor,
        string fittingSessionId,
        RemMeasurementConfiguration config,
        ILogging logging)
    {
        this.measurementDataAccessor = measurementDataAccessor;
        this.sessionStorage = sessionStorage;
        this.actionQueue = actionQueue;
        this.remDeviceStateDataAccessor = remDeviceStateDataAccessor;
        this.Logging = logging;
        this.fittingSessionId = fittingSessionId;
        this.config = config;
    }

    public void Perform()
    {
        // Computed before the transaction. A mode that is neither Automatic nor Manual reaches the
        // else branch and throws after the procedure is read but before any session write.
        var isAutomatic = this.config.GainAdjustmentMode == GainAdjustmentMode.Automatic;
        var isManual = this.config.GainAdjustmentMode == GainAdjustmentMode.Manual;

        SessionHelpers.CommitTransaction(
            this.sessionStorage,
            this.actionQueue,
            this.fittingSessionId,
            tx =>
            {
                var session = tx.Session;
                var valueProcedure = this.remDeviceStateDataAccessor.Value.GetRemProcedure(session).ToAutoFitProcedure();

                // Automatic mode clears automatic results for the fixed level list including 90,
                // not for the configured levels, then sets the automatic flag and resets the
                // manual flags and date for the configured sides.
                if (isAutomatic)
                {
                    ((IAidedMeasurementDataAccessor)this.measurementDataAccessor.Value).ClearAutomaticMeasurement(session, valueProcedure, this.config.Side.ToList(), this.GetValidInputLevels(true), false);
                    this.measurementDataAccessor.Value.SetIsAidedAutomaticMeasurementInProgress(session, true);
                    this.measurementDataAccessor.Value.ResetManualMeasurementFlagsAndDate(session, this.config.Side.ToList());

                    // For NALNL2, manual results are cleared as well, using the fixed list without
                    // 90.
                    if (valueProcedure == AutoFitProcedure.NALNL2)
                    {
                        this.measurementDataAccessor.Value.ClearManualMeasurement(session, this.config.Side.ToList(), this.GetValidInputLevels(false));
                    }
                }
                else if (isManual)
                {
                    this.measurementDataAccessor.Value.SetIsAidedManualMeasurementInProgress(session, true);

                    // Procedures other than NALNL2 and AutoRECD clear nothing in manual mode and
                    // only set the flag.
                    if (valueProcedure == AutoFitProcedure.NALNL2)
                    {
                        this.measurementDataAccessor.Value.ClearManualMeasurement(session, this.config.Side.ToList(), this.config.InputLevels.ToList());
                    }
                    else if (valueProcedure == AutoFitProcedure.AutoRECD)
                    {
                        ((IAidedMeasurementDataAccessor)this.measurementDataAccessor.Value).ClearAutomaticMeasurement(session, valueProcedure, this.config.Side.ToList(), this.config.InputLevels.ToList(), false);
                    }
                }
                else
                {
                    throw new InvalidOperationException($"{nameof(PrepareSessionStateForAidedMeasurementStep)} was called for unknown {nameof(this.config.GainAdjustmentMode)}: {this.config.GainAdjustmentMode}");
                }
            });
    }

    /// <summary>
    /// Returns a new list on each call: 50, 55, 65, 75 and 80, plus 90 when includeMpo is true,
    /// making six entries.
    /// </summary>
    private List<int> GetValidInputLevels(bool includeMpo)
    {
        var inputLevels = new List<int>
        {
            50,
            55,
            65,
            75,
            80
        };

        if (includeMpo)
        {
            inputLevels.Add(90);
        }

        return inputLevels;
    }
}
