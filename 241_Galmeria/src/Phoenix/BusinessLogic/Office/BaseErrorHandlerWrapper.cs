using System;
using System.Threading.Tasks;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// The base error handler wrapper class.
    /// </summary>
    public abstract class BaseErrorHandlerWrapper : ILoggable
    {
        /// <summary>
        /// Lazy so the retry storage is only resolved when a call actually fails.
        /// </summary>
        private readonly Lazy<IOfficeRetryStorage> retryStorage;

        private readonly Lazy<ILogging<BaseErrorHandlerWrapper>> logging;

        /// <summary>
        /// Defines the abstraction for the logging.
        /// </summary>
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseErrorHandlerWrapper" /> class.
        /// </summary>
        /// <param name="retryStorage">The retry storage.</param>
        /// <param name="logging">The logging.</param>
        protected BaseErrorHandlerWrapper(
        Lazy<IOfficeRetryStorage> retryStorage,
        Lazy<ILogging<BaseErrorHandlerWrapper>> logging = null)
        {
            this.retryStorage = retryStorage;
            this.logging = logging;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="commandName">The name of the command.</param>
        /// <param name="connectionKey">The connection key.</param>
        protected async Task ExecuteCommandAsync(Func<Task> command, string commandName, OfficeConnectionKey connectionKey)
        {
            try
            {
                await command();
            }
            catch (Exception exc)
            {
                // Exceptions thrown by the retry storage itself are not caught here and reach the
                // caller.
                await retryStorage.Value.AddCommandAsync(command, commandName, connectionKey, exc);
            }
        }

        /// <summary>
        /// Executes the query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="queryName">The name of the query.</param>
        /// <param name="connectionKey">The connection key.</param>
        /// <returns>Query value.</returns>
        protected async Task<T> ExecuteQueryAsync<T>(Func<Task<T>> query, string queryName, OfficeConnectionKey connectionKey)
        {
            try
            {
                return await query();
            }
            catch (Exception exc)
            {
                return await retryStorage.Value.AddQueryAsync(query, queryName, connectionKey, exc);
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="queryName">Name of the query.</param>
        /// <param name="connectionKey">The connection key.</param>
        protected void ExecuteCommand(Action command, string queryName, OfficeConnectionKey connectionKey)
        {
            try
            {
                command();
            }
            catch (Exception exc)
            {
                retryStorage.Value.AddCommand(command, queryName, connectionKey, exc);
            }
        }
    }
}
