using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Interface for handler for retry request files.
    /// </summary>
    internal interface IRequestFileHandler
    {
        /// <summary>
        /// Creates a request file.
        /// </summary>
        /// <param name="registerRequest">request with information for the re-try.</param>
        void Create(RegisterRequest registerRequest);

        /// <summary>
        /// Deletes a request file.
        /// </summary>
        /// <param name="updateId">The update id.</param>
        void Delete(string updateId);

        /// <summary>
        /// Reads all request files.
        /// </summary>
        /// <returns>collection of requests.</returns>
        List<RegisterRequest> ReadAll();
    }
}
