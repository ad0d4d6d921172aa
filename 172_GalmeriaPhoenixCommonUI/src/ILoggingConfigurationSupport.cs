namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Standard or Complex logging level.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// This level show in DATALOG service status file
        /// </summary>
        Standard,

        /// <summary>
        /// This level show in DATALOG service rather in commands log file or in status file with string attribute startsWith  "INFO:"
        /// </summary>
        Complex
    }

    /// <summary>
    /// This is a common interface that will be used to set logging level and
    /// verify and reset logging level once it's expired.
    /// </summary>
    public interface ILoggingConfigurationSupport
    {
        /// <summary>
        /// Sets logging configuration from preferences
        /// </summary>
        void SetLoggingConfigurationFromPreferences();

        /// <summary>
        /// Verifies and takes care of logging level if it's expired.
        /// </summary>
        void ChangeLoggingLevelIfExpired();

        /// <summary>
        /// Sets the logging level
        /// </summary>
        /// <param name="level">Level to be set for logging</param>
        void SetLoggingConfiguration(LogLevel level);
    }
}
