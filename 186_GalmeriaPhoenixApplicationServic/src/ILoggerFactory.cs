/*
 * Extends the Microsoft logger factory with a generic CreateLogger that returns ILogging.
 */
using System;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
	public interface ILoggerFactory : Microsoft.Extensions.Logging.ILoggerFactory,  IDisposable
	{
		ILogging CreateLogger<T>();
	}
}
