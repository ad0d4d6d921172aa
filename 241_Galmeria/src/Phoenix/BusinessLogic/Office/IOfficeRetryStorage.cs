using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// Interface of a Retry storage.
    /// </summary>
    [ServiceContract]
    public interface IOfficeRetryStorage
    {
        /// <summary>
        /// Adds a database command that did not succeed for retrying later.
        /// </summary>
        /// <param name="command">The command that needs to be retried.</param>
        /// <param name="commandName">Some string description to identify the command.</param>
        /// <param name="connectionKey">The connection key for this (any layer OASIS, Genie or Noah)</param>
        /// <param name="ex">The exception that occurred and caused the retry</param>
        [OperationContract]
        Task AddCommandAsync(Func<Task> command, string commandName, OfficeConnectionKey connectionKey, Exception ex);

        /// <summary>
        /// Adds a database query that did not succeed for retrying later.
        /// </summary>
        /// <param name="query">The query that needs to be retried.</param>
        /// <param name="queryName">Some string description to identify the query.</param>
        /// <param name="connectionKey">The connection key for this (any layer OASIS, Genie or Noah)</param>
        /// <param name="ex">The exception that occurred and caused the retry</param>
        /// <typeparam name="T">Type of the query result.</typeparam>
        [OperationContract]
        Task<T> AddQueryAsync<T>(Func<Task<T>> query, string queryName, OfficeConnectionKey connectionKey, Exception ex);

        /// <summary>
        /// Adds a database command that did not succeed for retrying later.
        /// </summary>
        /// <param name="command">The command that needs to be retried.</param>
        /// <param name="queryName">Some string description to identify the command.</param>
        /// <param name="connectionKey">The connection key for this (any layer OASIS, Genie or Noah)</param>
        /// <param name="ex">The exception that occurred and caused the retry</param>
        [OperationContract]
        void AddCommand(Action command, string queryName, OfficeConnectionKey connectionKey, Exception ex);
    }
}
