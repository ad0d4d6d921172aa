namespace Galmeria.UserAccountLoginWrapper
{
    /// <summary>
    /// Possible types of log messages.
    /// </summary>
    public enum LogLevel : int
    {
        /// <summary>
        /// All log types should be logged.
        /// </summary>
        Verbose = 0,

        /// <summary>
        /// Debug messages should be logged.
        /// </summary>
        Debug = 1,

        /// <summary>
        /// Information messages should be logged.
        /// </summary>
        Info = 2,

        /// <summary>
        /// Warnings should be logged.
        /// </summary>
        Warning = 3,

        /// <summary>
        /// Errors should be logged.
        /// </summary>
        Error = 4,

        /// <summary>
        /// Fatal issues should be logged.
        /// </summary>
        Fatal = 5,

        /// <summary>
        /// No log messages should be logged.
        /// </summary>
        None = 6,
    }
}
