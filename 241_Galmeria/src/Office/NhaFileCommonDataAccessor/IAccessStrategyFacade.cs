using System.Collections.Generic;
using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// Facade interface of access strategy.
    /// </summary>
    public interface IAccessStrategyFacade
    {
        /// <summary>
        /// dictionary of clients.
        /// </summary>
        IDictionary<IClientId, ClientInformation> Clients { get; }
 
        /// <summary>
        /// Gets the client summary from the specified client directory entry.
        /// </summary>
        /// <param name="clientDirectoryEntry">within this client directory entry</param>
        /// <returns>client's summary information</returns>
        ClientInformation GetClientSummaryFromNoahFile(IClientDirectoryEntry clientDirectoryEntry);
      
        /// <summary>
        /// Gets the Noah client data from the specified client.
        /// </summary>
        /// <param name="client">specified client</param>
        /// <returns>specified client's Noah client data</returns>
        INoahClient GetNoahClientFromOasDataProvider(ClientInformation client);
         
        /// <summary>
        /// Initialize client's details.
        /// </summary>
        /// <param name="clientId">with this client Id</param>
        /// <param name="clientDirectoryEntry">from this entry from Noah file</param>
        void InitializeClientDetailsFromNoahFile(IClientId clientId,
                                                              IClientDirectoryEntry clientDirectoryEntry);

        /// <summary>
        /// Reader for native format.
        /// </summary>
        INativeFormatReader NativeFormatReader { get; }
  
        /// <summary>
        /// Writer for native format.
        /// </summary>
        INativeFormatWriter NativeFormatWriter { get; }
    }
}
