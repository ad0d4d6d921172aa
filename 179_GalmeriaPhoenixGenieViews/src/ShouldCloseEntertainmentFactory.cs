using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Entertainment;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Interface for Should Close Entertainment Factory
    /// </summary>
    public interface IShouldCloseEntertainmentFactory
    {
        /// <summary>
        /// Create ShouldClose for Disconnecting Entertainment
        /// </summary>
        /// <param name="detectedInstruments">Instruments that have been detected in the current session.</param>
        /// <param name="connectionInfos">Connection informations for instruments, that have control shared.</param>
        /// <param name="provideFittingSession">A reference to device providing the Fitting Session ID.</param>
        /// <returns>IShouldClose object for Disconnecting Entertainment</returns>
        IShouldClose CreateDisconnecting(
            IList<DetectInformation> detectedInstruments,
            Sideable<ConnectInfo> connectionInfos,
            IProvideFittingSession provideFittingSession);
    }

    /// <summary>
    /// Factory for ShouldCloseEntertainment types.
    /// </summary>
    [Export(typeof(IShouldCloseEntertainmentFactory), typeof(IPhoenixModule), IsSingleton = true)]
    public class ShouldCloseEntertainmentFactory : Module, IShouldCloseEntertainmentFactory
    {
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IConnectManager> connectManager;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="remoteAssistanceStatus">A reference to IRemoteAssistanceStatus</param>
        /// <param name="connectManager">A reference to IConnectManager</param>
        /// <param name="moduleSupport">The module supports.</param>
        [ImportingConstructor]
        public ShouldCloseEntertainmentFactory(
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IConnectManager> connectManager,
            IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            // The check runs after the base constructor has already received moduleSupport. It
            // still protects the EventAggregator read below.
            if (moduleSupport == null)
            {
                throw new ArgumentNullException("moduleSupport");
            }

            this.remoteAssistanceStatus = remoteAssistanceStatus;
            // The event aggregator comes from moduleSupport, while the other dependencies are
            // injected lazily.
            this.eventAggregator = moduleSupport.EventAggregator;
            this.connectManager = connectManager;
        }

        /// <summary>
        /// Initializes the module.
        /// </summary>
        public override void Initialize()
        {
        }

        /// <summary>
        /// Create ShouldClose for Disconnecting Entertainment
        /// </summary>
        /// <param name="detectedInstruments">Instruments that have been detected in the current session.</param>
        /// <param name="connectionInfos">Connection informations for instruments, that have control shared.</param>
        /// <param name="provideFittingSession">A reference to device providing the Fitting Session ID.</param>
        /// <returns>IShouldClose object for Disconnecting Entertainment</returns>
        public IShouldClose CreateDisconnecting(
            IList<DetectInformation> detectedInstruments,
            Sideable<ConnectInfo> connectionInfos,
            IProvideFittingSession provideFittingSession)
        {
            // Remote-assistance status is read when the creation happens, not when the factory is
            // built. A session that toggles afterward keeps whichever variant was created.
            if (!IsRemoteAssistanceModeOn())
            {
                // Outside remote assistance, the detected instruments and connection infos are not
                // used. Only Disconnected marks a side as finished.
                return new ShouldCloseEntertainment(
                    UiSynchronizationContext,
                    this.eventAggregator.Value,
                    provideFittingSession,
                    this.connectManager.Value,
                    InstrumentConnectionStatus.Disconnected);
            }

            // Both variants close on Disconnected. The remote-assistance variant adds the
            // partial-instrument and selection-conflict checks.
            return new ShouldCloseDisconnectingEntertainmentInRemoteAssistance(
                this.remoteAssistanceStatus.Value,
                this.eventAggregator.Value,
                provideFittingSession,
                UiSynchronizationContext,
                this.connectManager.Value,
                detectedInstruments,
                GetCommunicationChannelsFromConnectInfo(connectionInfos),
                InstrumentConnectionStatus.Disconnected);
        }

        private bool IsRemoteAssistanceModeOn() => !this.remoteAssistanceStatus.Value.IsOff;

        private static string[] GetCommunicationChannelsFromConnectInfo(Sideable<ConnectInfo> connectionInfo)
        {
            if (connectionInfo is null)
            {
                // A null result tells the remote-assistance variant to skip its partial-instrument
                // check.
                return null;
            }

            // Contains one channel per side that is present, so a single-sided session yields a
            // one-element array.
            return connectionInfo.AsEnumerable().Select(a => a.CommunicationChannel).ToArray();
        }
    }
}
