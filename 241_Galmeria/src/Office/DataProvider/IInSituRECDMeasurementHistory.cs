/*
 * History of one client's in-situ RECD measurements, read as all items, the latest one or the last
 * count items, and saved one item at a time.
 */
using System.Collections.Generic;

namespace Galmeria.Office.DataProvider
{
    public interface IInSituRECDMeasurementHistory
    {
        IClientDataReadOnly ClientData { get; }

        IList<IDataProviderItem> LoadAllMeasurementData();
        IDataProviderItem LoadLatestMeasurementData();
        IList<IDataProviderItem> LoadLastMeasurementData(int count);
        void SaveMeasurementData(IDataProviderItem measurementData);
    }
}
