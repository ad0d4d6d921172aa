namespace Galmeria.UserAccountLoginWrapper
{
    /// <summary>
    /// Represents a logger.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Gets the minimum level of the message that should be logged.
        /// </summary>
        LogLevel MinLevel { get; }

        /// <summary>
        /// Logs a message.
        /// </summary>
        /// <param name="logLevel">Type of the log message.</param>
        /// <param name="message">The message to log.</param>
        void Log(LogLevel logLevel, string message);
    }
}
