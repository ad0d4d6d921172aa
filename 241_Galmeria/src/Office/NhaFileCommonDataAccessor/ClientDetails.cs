using System.Collections.Generic;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// What is known of one client of a Noah file: its data, sessions, per-client items, the items
    /// read so far and the errors and counters of the import and export.
    /// </summary>
    public class ClientDetails
    {
        public ClientDetails()
        {
            Sessions = new Dictionary<ISessionId, SessionInformation>();
            KnownDataItems = new Dictionary<int, IntermediateDataItem>();
            LoggingData = new List<IDataProviderItem>();
            RecdMeasurementData = new List<IDataProviderItem>();
            DataErrors = new List<MigrationDataError>();
        }

        public IClientData ClientData { get; set; }

        public ISessionId ActiveSession { get; set; }

        internal Dictionary<ISessionId, SessionInformation> Sessions { get; private set; }

        internal Dictionary<int, IntermediateDataItem> KnownDataItems { get; private set; }

        public IList<IDataProviderItem> LoggingData { get; private set; }

        public IList<IDataProviderItem> RecdMeasurementData { get; private set; }

        public IList<MigrationDataError> DataErrors { get; private set; }

        public int ImportedActionCounter { get; set; }

        public int UnimportedActionCounter { get; set; }

        public int ImportedDataItemCounter { get; set; }

        public int ExportedActionCounter { get; set; }
    }
}
