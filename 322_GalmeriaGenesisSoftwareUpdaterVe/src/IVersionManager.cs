using System;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.VersionManager
{
    /// <summary>
    /// The interface for the version manager
    /// </summary>
    public interface IVersionManager
    {
        /// <summary>
        /// Checks whether there is a new update for this client.
        /// Works by performing a web request with a SoapHeader as parameters.
        /// </summary>
        /// <param name="updateRequest">A UpdateRequest specifying current machines status</param>
        /// <param name="clientId">This clients ClientId</param>
        /// <returns>An xml manifest containing the information for the client on how to perform the update, or null if no update is available</returns>
        UpdateManifest CheckForUpdate(UpdateRequest updateRequest, Guid clientId);        
    }
}
