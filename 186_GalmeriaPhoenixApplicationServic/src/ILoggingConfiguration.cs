/*
 * Disposable source of a ConfigurationChanged event for the logging configuration.
 */
using System;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public interface ILoggingConfiguration : IDisposable
    {
        event EventHandler ConfigurationChanged;
    }
}
