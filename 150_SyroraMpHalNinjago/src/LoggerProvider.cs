using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.Ninjago
{
    /// <summary>
    /// Holds the logger provider used within Ninjago.
    /// </summary>
    public static class LoggerProvider
    {
        /// <summary>
        /// May be null until a host assigns it.
        /// </summary>
        public static ILoggerProvider? Instance { get; set; }
    }
}
