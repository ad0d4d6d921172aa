namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

using Syrora.MpHal.LoggingInterface;

/// <summary>
/// Provides extension methods for ILoggerProvider
/// </summary>
public static class LoggerProviderExtensions
{
    /// <summary>
    /// Extension method for logging 
    /// </summary>
    /// <param name="loggerProvider">The logger provider</param>
    /// <param name="argument">The argument to log</param>
    public static void Info(this ILoggerProvider loggerProvider, string argument)
    {
        // Both the provider and the logger may be null, in which case nothing is logged.
        loggerProvider?.GetLogger(typeof(UdaContext).ToString())
                            ?.Info(argument);
    }
}
