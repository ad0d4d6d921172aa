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
        ComplexLoggingExpiryDate
    }
}
