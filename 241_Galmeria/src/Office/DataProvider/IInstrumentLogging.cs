/*
 * Instrument logging for one client: load every logged item or the latest one, and save one item
 * at a time.
 */
using System.Collections.Generic;

namespace Galmeria.Office.DataProvider
{
    public interface IInstrumentLogging
    {
        IClientDataReadOnly ClientData { get; }

        IList<IDataProviderItem> LoadAllInstrumentLoggings();
        IDataProviderItem LoadLatestInstrumentLogging();
        void SaveInstrumentsLogging(IDataProviderItem instrumentLoggingData);
    }
}
