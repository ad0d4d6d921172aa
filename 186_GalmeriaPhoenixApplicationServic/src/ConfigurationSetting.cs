namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    /// <summary>
    /// Keys for ILoggingConfigurator get, set and insert operations on an appender.
    /// </summary>
    public enum ConfigurationSetting
    {
        Level,
        MaximumFileSize,
        ShouldSynchronizeWithPreferences,
        ComplexLoggingExpiryDate,
        // Other names the callers use for the same settings.
        DefaultLoggingLevel = Level, LogFileSize = MaximumFileSize, FileAppenderEnabled = ShouldSynchronizeWithPreferences, ExpirationDate = ComplexLoggingExpiryDate
    }
}
