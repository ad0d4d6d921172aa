/*
 * Forwards probe tube placement requests for a fitting session to the probe guide. Each fitting
 * session id is first passed through the inherited GetClfsSessionId, and the result is what the
 * probe guide receives. Opening the guide also reads the session's instrument selection to choose
 * the starting side. Starting a measurement passes the caller's side, and the close and stop calls
 * pass no side. The manager keeps no state of its own beyond the lazily resolved probe guide.
 */
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;
using System;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Manages operations of Probe Tube Placement Assistant
    /// </summary>
    [Export(typeof(IProbeTubePlacementManager), IsSingleton = true)]
    internal class ProbeTubePlacementManagerImplementation : ManagerBase, IProbeTubePlacementManager
    {
        /// <summary>
        /// The Value is not read until the first probe guide call, through the ProbeGuide property.
        /// </summary>
        private readonly Lazy<IProbeGuide> probeGuide;

        protected IProbeGuide ProbeGuide
        {
            get { return probeGuide.Value; }
        }

        /// <summary>
        /// All dependencies except logging arrive as Lazy values, and all but probeGuide are passed
        /// to ManagerBase.
        /// </summary>
        [ImportingConstructor]
        public ProbeTubePlacementManagerImplementation(
            Lazy<IProbeGuide> probeGuide,
            Lazy<IClfsDeviceManager> clfsDeviceManager,
            Lazy<IGraphEngine> graphEngine,
            Lazy<IFittingEngineEventBroker> eventBroker,
            Lazy<IConnectionFacade> connectionFacade,
            Lazy<IRemFeaturesProvider> remFeaturesProvider,
            [Instance("ServiceWrapper")] Lazy<IHIConnectionManager> hiConnectionManager,
            [Instance("ConnectionCallbacksDeviceCallback")] Lazy<IHIConnectionCallbacks> hiConnectionCallbacks,
            Lazy<ISpeechmappingReprescribe> speechmappingReprescribe,
            Lazy<ISessionDataContextFactory> sessionDataContextFactory,
            Lazy<IInstrumentGainAdjuster> instrumentGainAdjuster,
            Lazy<IApplicationUsageLogging> usageLogging,
            [Instance(IsOptional = true)] ILogging<ProbeTubePlacementManagerImplementation> logging = null)
            : base(clfsDeviceManager, graphEngine, eventBroker, connectionFacade, remFeaturesProvider, hiConnectionManager, hiConnectionCallbacks, speechmappingReprescribe, sessionDataContextFactory, instrumentGainAdjuster, usageLogging, logging)
        {
            this.probeGuide = probeGuide;
        }

        #region IProbeTubePlacementManager

        public bool IsProbeGuideAvailable(string fittingSessionId)
        {
            return ProbeGuide.IsProbeGuideAvailable(GetClfsSessionId(fittingSessionId));
        }

        public void OpenProbeGuide(string fittingSessionId)
        {
            // Opens on the left whenever the instrument selection has a left side, otherwise on
            // the right: a bilateral fitting opens left and a right-only fitting opens right. A
            // new session data context is created on each call just to read this selection.
            StrictSide side = CreateSessionDataContext(fittingSessionId).GetSessionData().InstrumentSelection.HasSide(StrictSide.Left) ? StrictSide.Left : StrictSide.Right;
            ProbeGuide.OpenProbeGuide(GetClfsSessionId(fittingSessionId), side);
        }

        public void CloseProbeGuide(string fittingSessionId)
        {
            ProbeGuide.CloseProbeGuide(GetClfsSessionId(fittingSessionId));
        }

        public void StartProbeGuideMeasurement(string fittingSessionId, StrictSide side)
        {
            ProbeGuide.StartProbeGuideMeasurement(GetClfsSessionId(fittingSessionId), side);
        }

        public void StopProbeGuideMeasurement(string fittingSessionId)
        {
            ProbeGuide.StopProbeGuideMeasurement(GetClfsSessionId(fittingSessionId));
        }

        #endregion
    }
}
