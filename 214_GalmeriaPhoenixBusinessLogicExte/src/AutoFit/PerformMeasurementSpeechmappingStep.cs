/*
 * Speechmapping form of the shared measurement step: it names the speechmapping procedure and
 * reads the initial input levels from the measurement data. When the previous measurement is
 * updated, it passes this configuration's sides and input levels. Everything else is passed to the
 * base step.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;

internal class PerformMeasurementSpeechmappingStep : PerformMeasurementStep
{
    /// <summary>
    /// Kept here as well as in the base, because the two overrides below need it.
    /// </summary>
    private readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;
    private readonly RemMeasurementConfiguration config;

    public PerformMeasurementSpeechmappingStep(
        Lazy<IRemSystemManager> remSystemManager,
        Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor,
        Lazy<IFittingEngineEventBroker> eventBroker,
        Lazy<IMeasurementDataAccessor> measurementDataAccessor,
        Lazy<ISessionStorage> sessionStorage,
        Lazy<IActionQueue> actionQueue,
        Lazy<ITargetSource> targetSource,
        string fittingSessionId,
        string remSessionId,
        RemMeasurementConfiguration config,
        IMeasurementContext context,
        MeasurementType type)
        : base(
            measurementDataAccessor, remDeviceStateDataAccessor, remSystemManager, eventBroker, sessionStorage, actionQueue, targetSource,
            fittingSessionId, remSessionId, config, context, type)
    {
        this.measurementDataAccessor = measurementDataAccessor;
        this.config = config;
    }

    /// <summary>
    /// Sets the step's procedure to speechmapping.
    /// </summary>
    protected override RemProcedure RemProcedure => RemProcedure.Speechmapping;

    protected override int[] GetInitialMeasurementInputLevels(SessionData sessionData)
    {
        // Initial levels depend on the configured sides and on whether turbo mode is on.
        return measurementDataAccessor.Value.GetInitialMeasurementInputLevels(sessionData, config.Side.ToArray(), config.TurboMode);
    }

    protected override void UpdatedPreviousMeasurement(SessionData sessionData)
    {
        // The sides and input levels from the configuration are copied into arrays before the
        // previous measurement is updated.
        measurementDataAccessor.Value.UpdatePreviousMeasurement(sessionData, config.Side.ToArray(), config.InputLevels.ToArray());
    }
}
