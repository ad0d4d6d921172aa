/*
 * Reads the Telriria programmer's peer ID, formatted peer ID, transport layer type and remote flag
 * from the injected engine on every call, so each value reflects the engine at that moment.
 * MediumConnectionSessionSupport puts the peer ID and transport type into connection strings.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Provides the connection details of the Telriria programmer.
    /// </summary>
    [Export(typeof(ITelririaProgrammerManager), IsSingleton = true)]
    internal class TelririaProgrammerManager : ITelririaProgrammerManager, ILoggable
    {
        private readonly ITelririaProgrammerEngine telririaProgrammerEngine;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public TelririaProgrammerManager(ITelririaProgrammerEngine telririaProgrammerEngine, [Instance(IsOptional = true)] ILogging<TelririaProgrammerManager> logging = null)
        {
            this.telririaProgrammerEngine = telririaProgrammerEngine;
            this.Logging = logging;
        }

        /// <inheritdoc/>
        public void UpdateTelririaProgrammerPropsConnectionLog(SessionData sessionData)
        {
            // Logs one info line with the session ID, formatted peer ID, transport type and remote
            // flag. Each value is read from the engine separately.
            this.Log().Info($"Session {sessionData.SessionId} connected through programmer {this.GetFormattedPeerId()} (transport {this.GetTransportLayerType()}, remote {this.IsRemote()})");
        }

        /// <inheritdoc/>
        public string GetPeerId()
        {
            return this.telririaProgrammerEngine.PeerId;
        }

        /// <inheritdoc/>
        public bool IsRemote()
        {
            return this.telririaProgrammerEngine.IsRemote;
        }

        /// <inheritdoc/>
        public string GetTransportLayerType()
        {
            return this.telririaProgrammerEngine.TransportLayerType;
        }

        /// <inheritdoc/>
        public string GetFormattedPeerId()
        {
            return this.telririaProgrammerEngine.FormattedPeerId;
        }
    }
}
