/*
 * Resets the shared measurement context and, through the event broker, tells listeners that the
 * REM system is ready for the fitting session given at construction.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using System;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

internal class PrepareMeasurementStep : IMeasurementStep
{
    private IMeasurementContext context;
    private Lazy<IFittingEngineEventBroker> eventBroker;
    private string fittingSessionId;

    public PrepareMeasurementStep(Lazy<IFittingEngineEventBroker> eventBroker, string fittingSessionId, IMeasurementContext context)
    {
        this.eventBroker = eventBroker;
        this.fittingSessionId = fittingSessionId;
        this.context = context;
    }
    public void Perform()
    {
        // The flags are reset before RemSystemReady is published, so anything reacting to the
        // ready state finds the context already reset.
        this.context.ResetInternalFlags();
        this.eventBroker.Value.MeasurementStateChanged(this.fittingSessionId, RemMeasurementState.RemSystemReady.ToXmlString());
    }
}
