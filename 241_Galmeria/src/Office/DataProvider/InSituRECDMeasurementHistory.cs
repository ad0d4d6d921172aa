/*
 * Reads and adds in-situ RECD measurements for one client through the data accessor, wrapping
 * every failure in an OasDataProviderException. The latest measurements are found by sorting all
 * stored measurements by creation date and taking the end of the list.
 */
namespace Galmeria.Office.DataProvider
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class InSituRECDMeasurementHistory : IInSituRECDMeasurementHistory
    {
        private readonly IDataAccessor dataAccessor;

        public InSituRECDMeasurementHistory(IDataAccessor dataAccessor, IClientDataReadOnly clientDataReadOnly)
        {
            this.dataAccessor = dataAccessor;
            ClientData = clientDataReadOnly;
        }

        public IClientDataReadOnly ClientData { get; private set; }

        public IList<IDataProviderItem> LoadAllMeasurementData()
        {
            try
            {
                return this.dataAccessor.LoadAllInSituRECDMeasurementData(ClientData.ClientId);
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public IDataProviderItem LoadLatestMeasurementData()
        {
            try
            {
                // Returns null when the client has no measurements.
                return LoadLastMeasurementData(1).FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public IList<IDataProviderItem> LoadLastMeasurementData(int count)
        {
            try
            {
                if (count < 0)
                {
                    throw new ArgumentException("count can not be negative");
                }
                var data = dataAccessor.LoadAllInSituRECDMeasurementData(ClientData.ClientId);
                int measurementsCount = data.Count;
                // Caps the request at what exists: for example, 3 requested of 2 stored gives 2. A
                // request of zero, or no stored measurements, returns an empty list.
                int measurementsToFetch = Math.Min(measurementsCount, count);

                if (measurementsToFetch <= 0)
                {
                    return new List<IDataProviderItem>();
                }

                // Sorted oldest first, then the last n are taken, so the result is the newest n in
                // ascending date order. For 5 items and a count of 3, the range starts at index 2.
                return data
                    .OrderBy(e => e.CreationDate).ToList()
                    .GetRange(measurementsCount - measurementsToFetch, measurementsToFetch);
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public void SaveMeasurementData(IDataProviderItem measurementData)
        {
            try
            {
                // Rejects null and any item whose DataId is not InSituRECDMeasurement; the
                // exception is then wrapped by the catch below.
                if (measurementData == null || measurementData.DataId != DataItemId.InSituRECDMeasurement)
                {
                    throw new InvalidOperationException("Invalid data item to be saved");
                }
                dataAccessor.AddInSituRECDMeasurementData(ClientData.ClientId, measurementData);
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }
    }
}
