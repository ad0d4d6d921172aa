namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Provides the connection details of the Telriria programmer.
    /// </summary>
    [Export(typeof(ITelririaProgrammerManager), IsSingleton = true)]
    internal class TelririaProgrammerManager : ITelririaProgrammerManager
    {
        /// <summary>
        /// Thin pass-through to the engine; each getter reads the engine's current value on every
        /// call.
        /// </summary>
        private readonly ITelririaProgrammerEngine telririaProgrammerEngine;

        [ImportingConstructor]
        public TelririaProgrammerManager(ITelririaProgrammerEngine telririaProgrammerEngine)
        {
            this.telririaProgrammerEngine = telririaProgrammerEngine;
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
