/*
 * Adapts the bootstrapper engine to the ILogging interface, so each logging method forwards its
 * message unchanged to the engine's Log call at one fixed level.
 */
namespace Phoenix.Bootstrapper
{
    using WixToolset.BootstrapperApplicationApi;

    internal class BootstrapLogWrapper : ILogging
    {
        /// <summary>
        /// Set once by the constructor and shared by all four log methods.
        /// </summary>
        private readonly IEngine engine;

        public BootstrapLogWrapper(IEngine engine)
        {
            this.engine = engine;
        }

        public void LogStandard(string message)
        {
            this.engine.Log(LogLevel.Standard, message);
        }

        public void LogVerbose(string message)
        {
            this.engine.Log(LogLevel.Verbose, message);
        }

        public void LogDebug(string message)
        {
            this.engine.Log(LogLevel.Debug, message);
        }

        public void LogError(string message)
        {
            this.engine.Log(LogLevel.Error, message);
        }
    }
}
