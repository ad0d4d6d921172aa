/*
 * Serves indicator demonstrations for a fitting session. It lists the configured indicators each
 * side can demonstrate, runs one demo on a connected device, and reads or sets the mute state.
 * Each call resolves the session from session storage and the device connection from medium
 * connection storage, then hands the device work to the utility manager facade, while started and
 * completed notifications go to the event broker. Missing sessions, selections or connections are
 * logged or ignored and lead to empty or default results. StartDemo blocks its caller for the
 * indicator's configured time.
 */
namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.EventBroker;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Exported as one shared instance; it holds only the services given to its constructor.
    /// </summary>
    [Export("Implementation", typeof(IIndicatorDemonstrationManager), IsSingleton = true)]
    internal class IndicatorDemonstrationManagerImplementation : IIndicatorDemonstrationManager, ILoggable
    {
        public ILogging? Logging { get; private set; }

        private readonly ISessionStorage sessionStorage;

        private readonly IFittingEngineEventBroker eventBrokerCallbacks;

        private readonly IUtilityManagerFacade utilityManagerFacade;

        /// <summary>
        /// Its IndicatorDataMapping, read through Value, maps indicator ids to IndicatorData for
        /// both listing and demos.
        /// </summary>
        private readonly SpokenNotificationConfiguration spokenNotificationConfiguration;

        private readonly IMediumConnectionStorage mediumConnectionStorage;

        [ImportingConstructor]
        public IndicatorDemonstrationManagerImplementation(ISessionStorage sessionStorage, IMediumConnectionStorage mediumConnectionStorage, IFittingEngineEventBroker eventBrokerCallbacks, IUtilityManagerFacade utilityManagerFacade, SpokenNotificationConfiguration spokenNotificationConfiguration, [Instance(IsOptional = true)] ILogging<IndicatorDemonstrationManagerImplementation>? logger = null)
        {
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.eventBrokerCallbacks = eventBrokerCallbacks;
            this.utilityManagerFacade = utilityManagerFacade;
            this.spokenNotificationConfiguration = spokenNotificationConfiguration;
            this.Logging = logger;
        }

        public Sideable<string[]> GetSupportedIndicators(string fittingSessionId)
        {
            // Sides stay unassigned if the session or selection is missing, so callers get an
            // empty result rather than an error.
            var sides = new Sideable<string[]>();
            var sessionData = this.sessionStorage.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                LogWarning("GetSupportedIndicators: Invalid session id: {0}", fittingSessionId);
                return sides;
            }
            
            if (sessionData.InstrumentSelection == null)
            {
                LogWarning("GetSupportedIndicators: No selection data available: {0}", fittingSessionId);
                return sides;
            }

            var lazyDemoIndicatorsList = this.spokenNotificationConfiguration.IndicatorDataMapping;
            // Only sides present in the instrument selection are assigned.
            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                IEnumerable<string> availableIndicators;
                // Only devices whose LED key is exactly "HIPC.LED.BiColor" are offered visual
                // indicators; every other device gets only the audio ones. With one visual and two
                // audio entries, a bi-color device lists three ids and any other device lists two.
                if (sessionData.InstrumentSelection.Value(side).InstrumentKey.Led() != "HIPC.LED.BiColor")
                {
                    availableIndicators = lazyDemoIndicatorsList.Value.Where(item => !item.Value.IsVisual).Select(item => item.Key);
                }
                else
                {
                    availableIndicators = lazyDemoIndicatorsList.Value.Keys;
                }
                
                // ToArray runs the query now, so the result doesn't read the mapping again later.
                sides.Assign(side, availableIndicators.ToArray());
            }

            return sides;
        }

        public void StartDemo(string fittingSessionId, StrictSide side, string indicatorId, CancellationToken cancellationToken)
        {
            var sessionData = this.sessionStorage.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                LogWarning("StartDemo: Invalid session id: {0}", fittingSessionId);
                return;
            }

            // The requested side must be part of the instrument selection, not just the session.
            if (sessionData.InstrumentSelection == null || !sessionData.InstrumentSelection.HasSide(side))
            {
                LogWarning("StartDemo: No selection data available: {0}", fittingSessionId);
                return;
            }
            
            // Without a medium connection nothing is sent to the device and no events are raised.
            if (!this.TryGetMediumConnectionIfConnectedSideForRead(sessionData, side, out var session))
            {
                this.Log().Debug($"StartDemo: No Medium Connection Session found. Call ignored");
                return;
            }

            // An unknown indicator id is ignored without logging.
            if (this.spokenNotificationConfiguration.IndicatorDataMapping.Value.TryGetValue(indicatorId, out var indicatorData))
            {
                // The started event is raised before the device command is sent.
                this.OnIndicatorDemoStarted(fittingSessionId, side, indicatorId, indicatorData.IsVisual);
                // Visual indicators use a start call that ForceStop may pair with a stop call;
                // audio indicators use a single demonstrate call.
                if (indicatorData.IsVisual)
                {
                    this.utilityManagerFacade.StartDemonstrateVisualIndicator(session, side, indicatorData.HalIndicatorName);
                }
                else
                {
                    this.utilityManagerFacade.DemonstrateIndicator(session, side, indicatorData.HalIndicatorName);
                }

                try
                {
                    // Blocks the calling thread for Time milliseconds, or until the token is
                    // cancelled.
                    Task.Delay(indicatorData.Time, cancellationToken).ConfigureAwait(false).GetAwaiter().GetResult();
                }
                catch (OperationCanceledException)
                {
                    // we're done
                    return;
                }
                finally
                {
                    // Runs whether the wait completed or was cancelled, so visual indicators
                    // flagged ForceStop are stopped either way; the others are left to end on
                    // their own.
                    if (indicatorData.IsVisual && indicatorData.ForceStop)
                    {
                        this.utilityManagerFacade.StopDemonstrateVisualIndicator(session, side, indicatorData.HalIndicatorName);
                    }
                }

                // Reached only when the wait completed; a cancelled demo raises no completed
                // event.
                this.OnIndicatorDemoCompleted(fittingSessionId, side, indicatorId, indicatorData.IsVisual);
            }
        }

        public void SetMuted(string fittingSessionId, StrictSide side, bool muted)
        {
            // Looks up the connection directly by fitting session id, while StartDemo goes through
            // session storage first.
            if (!this.mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var session))
            {
                LogWarning("SetMuted: Invalid session id: {0}", fittingSessionId);
                return;
            }

            this.utilityManagerFacade.SetMutedAsync(session, side, muted);
        }

        public bool IsMuted(string fittingSessionId, StrictSide side)
        {
            if (!this.mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var session))
            {
                LogWarning("IsMuted: Invalid session id: {0}", fittingSessionId);
                // A missing connection reads as not muted.
                return false;
            }

            return this.utilityManagerFacade.IsMuted(session, side);
        }

        private void LogWarning(string message, params object[] args)
        {
            this.Log().Warn(message, args);
        }
        
        protected void OnIndicatorDemoStarted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual)
        {
            // The null-conditional call raises no event when there is no broker.
            this.eventBrokerCallbacks?.IndicatorDemoStarted(fittingSessionId, side, indicatorId, isVisual);
        }

        protected void OnIndicatorDemoCompleted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual)
        {
            this.eventBrokerCallbacks?.IndicatorDemoCompleted(fittingSessionId, side, indicatorId, isVisual);
        }

        /// <summary>
        /// Resolves the device connection in two steps: the medium connection id from the session's
        /// id, then the connection session itself. Either step failing returns false with a null
        /// out value.
        /// </summary>
        private bool TryGetMediumConnectionIfConnectedSideForRead(
            SessionData sessionData,
            StrictSide side,
            out MediumConnectionSession mediumConnectionSession)
        {
            if (!this.mediumConnectionStorage.TryFindMediumConnectionId(sessionData.SessionId, out var mediumConnectionId))
            {
                mediumConnectionSession = null;
                return false;
            }

            mediumConnectionSession = this.mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionId);
            if (mediumConnectionSession == null)
            {
                return false;
            }

            return true;
        }
    }
}
