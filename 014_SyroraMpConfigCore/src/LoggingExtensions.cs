/*
 * Adds LogInformation and LogDebug overloads that take a message factory and call it only when the
 * logger is enabled for that level, so message text for suppressed levels is never built.
 */
using Microsoft.Extensions.Logging;
using System;

namespace Syrora.MpConfig.Core
{
    public static class LoggingExtensions
    {
        public static void LogInformation(this ILogger logger, Func<string> logMessage)
        {
            if(logger.IsEnabled(LogLevel.Information))
            {
                logger.LogInformation(logMessage());
            }
        }

        public static void LogDebug(this ILogger logger, Func<string> logMessage)
        {
            if(logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(logMessage());
            }
        }
    }
}
