using System;
using System.Collections.Generic;
using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// Container class for wrapping client information and keep it alive until 
    /// the client is written to file where after it should be removed.
    /// </summary>
    public class ClientInformation
    {
        public ClientInformation()
        {
        }

        public ClientInformation(int clientCode, ClientDetails clientDetails)
        {
            ClientCode = clientCode;
            Details = clientDetails;
        }

        public ClientDetails Details { get; set; }
        public int ClientCode { get; set; }
        public IClientSummary ClientSummary { get; set; }
        public IClientDirectoryEntry ClientDirectoryEntry { get; set; }
        public int? IdOfFirstSession { get; set; }
    }

    /// <summary>
    /// Container class for wrapping session information and keep it alive until 
    /// the client is written to file where after it should be removed.
    /// </summary>
    internal class SessionInformation
    {
        /// <summary>
        /// Ids of the items this session's items depend on, without duplicates. It is resolved
        /// later by ConvertToOasDependencies.
        /// </summary>
        internal List<int> Dependencies;
        internal SessionData SessionData { get; set; }
        internal ClientInformation ClientInformation { get; set; }
    }

    /// <summary>
    /// IntermediateDataItem object consisting of the following:
    /// dataItem        : The IDataProviderItem object that is created during the 
    ///                   import process and contains actual data(HEX string). 
    ///                   Also contains some information about the type of item(MsgId) 
    ///                   and to which session it should belong to
    /// Dependecies     : A list of dataItem that the current dataItem depends on
    ///                   in the context of OASis
    /// 
    /// </summary>
    internal class IntermediateDataItem
    {
        public IntermediateDataItem()
        {
            Dependecies = new List<int>();
        }

        /// <summary>
        /// Ids of items this item depends on. It starts empty and only receives positive ids that
        /// are not yet in the list.
        /// </summary>
        public List<int> Dependecies { get; set; }
        public IPersistentData dataItem { get; set; }
        /// <summary>
        /// The key of the item this one was copied from when it came from another connection.
        /// </summary>
        public IPersistentDataKey SourceDataItemKey { get; set; }
        public Side side { get; set; }
        public ModuleId ModuleId { get; set; }
        public DateTime ActionGroup { get; set; }
        /// <summary>
        /// A summary record derived from the session, filled only when preparing the item for
        /// writing.
        /// </summary>
        public DataProviderItem additionalDataItem { get; internal set; }
        public FittingSoftwareGeneration FittingSoftwareGeneration { get; set; }
    }
}
