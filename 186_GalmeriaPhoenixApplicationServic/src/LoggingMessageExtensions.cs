namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    /// <summary>
    /// One-argument message helpers over <see cref="ILogging"/>: a message at info, warning or error level.
    /// </summary>
    public static class LoggingMessageExtensions
    {
        public static void LogMessage(this ILogging logging, string message) => logging.Info(message);

        public static void LogWarning(this ILogging logging, string message) => logging.Warn(message);

        public static void LogError(this ILogging logging, string message) => logging.Error(message);
    }
}
