using System;
using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// interface OasConnectionManager.
    /// </summary>
    public interface IOasConnectionManager
    {
        /// <summary>
        /// Gets a connection using the given connection key.
        /// </summary>
        /// <param name="connectionKey">identifies the connection</param>
        /// <returns> IOfficeSystem that is associated with the given connection key, or null if connection not found.</returns>
        IOfficeSystem GetConnection(OfficeConnectionKey connectionKey);

        /// <summary>
        /// Gets a connection using the given connection key. Before getting the connection the method locks the connection.
        /// When the connection is locked only this thread will get the connection. All other threads get null.
        /// The connection will be unlocked automatically if a SwitchPatientRequest comes from Noah or Oasis or the connection closes.
        /// </summary>
        /// <param name="connectionKey">identifies the connection</param>
        /// <returns>IOfficeSystem that is associated with the given connection key, or null if connection not found.</returns>
        IOfficeSystem LockAndGetConnection(OfficeConnectionKey connectionKey);

        /// <summary>
        /// unlock a specific connection.
        /// </summary>
        /// <param name="connectionKey">The key to the connection to unlock.</param>
        void UnlockConnection(OfficeConnectionKey connectionKey);

        /// <summary>
        /// Abort certain connection identified by a given connection key.
        /// </summary>
        /// <param name="connectionKey">Connection key for a specific connection.</param>
        void RequestAbort(OfficeConnectionKey connectionKey);

        /// <summary>
        /// returns wheter the given connection sees an Abort request or not.
        /// </summary>
        /// <param name="connectionKey">Identifies the connection for which to check the abort request</param>
        /// <returns>Abort requested (true) or not (false).</returns>
        bool IsAbortRequested(OfficeConnectionKey connectionKey);

        /// <summary>
        /// Register a office system in the connection manager.
        /// </summary>
        /// <param name="connectionKey">identifies the connection.</param>
        /// <param name="officeSystem">office system instance to register.</param>
        void RegisterConnection(OfficeConnectionKey connectionKey, IOfficeSystem officeSystem);

        /// <summary>
        /// Unregister a office system in the connection manager.
        /// </summary>
        /// <param name="connectionKey">identifies the connection.</param>
        void UnregisterConnection(OfficeConnectionKey connectionKey);

        /// <summary>
        /// Returns whether a connection exists or not.
        /// </summary>
        /// <param name="connectionKey"> Connection key identifying the connection to check.</param>
        /// <returns>True if the connection exists, false otherwise.</returns>
        /// <exception cref="ArgumentNullException">If the passed connection key is null. </exception>
        /// <exception cref="ArgumentException">If source or target or both are eSA or NONE the destination is not valid.</exception>
        bool ConnectionExists(OfficeConnectionKey connectionKey);
    }
}
