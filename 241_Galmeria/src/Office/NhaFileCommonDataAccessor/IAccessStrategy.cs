using System;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// Interface of access strategy
    /// </summary>
    public interface IAccessStrategy : IDisposable
    {
        /// <summary>
        /// Initializes all necessary stuff for the file connection string.
        /// </summary>
        /// <param name="noahFileConnectionString">connection string of the file to access.</param>
        void Initialize(NoahFileConnectionString noahFileConnectionString);

        /// <summary>
        /// Prepares for reading for specified client.
        /// </summary>
        /// <param name="clientId">this is required data.</param>
        void PrepareRead(IClientId clientId);

        /// <summary>
        /// Prepares for writing for specified client.
        /// </summary>
        /// <param name="clientId">this is required data.</param>
        void PrepareWrite(IClientId clientId);

        /// <summary>
        /// Prepares for removal for specified client.
        /// </summary>
        /// <param name="clientId">this is required data.</param>
        void PrepareRemove(IClientId clientId);

        /// <summary>
        /// Prepares for cleaning up a specific client once the access strategy will be disposed.
        /// </summary>
        /// <param name="clientId">specific client id to clean up.</param>
        void PrepareCleanUp(IClientId clientId);

        /// <summary>
        /// Causes the access strategy to save.
        /// </summary>
        void Save();
    }
}
