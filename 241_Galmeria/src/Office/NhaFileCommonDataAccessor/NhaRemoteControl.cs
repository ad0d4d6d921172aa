/*
 * Converts a remote control summary to and from a fixed 75-long binary block. The block holds an
 * ASCII name at offset 0 (41 long) and an ASCII serial number at offset 41 (21 long), tagged with
 * format version 100. ToDataItem builds the block for export, and ToExternalDeviceSummary reads it
 * back from an item's additionalDataItem on import.
 */
using System.ServiceModel;

using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    internal static class NhaRemoteControl
    {
        /// <summary>
        /// Returns null unless additionalDataItem is a RemoteControl item with data at least 75
        /// long and a non-empty name or serial number. A null field becomes an empty string.
        /// </summary>
        internal static ExternalDeviceSummary ToExternalDeviceSummary(IntermediateDataItem intermediateData)
        {
            ExternalDeviceSummary summary = null;

            if (intermediateData.additionalDataItem != null
                && intermediateData.additionalDataItem.DataId == DataItemId.RemoteControl
                && intermediateData.additionalDataItem.Data.Length >= 75)
            {
                BinaryBlock raw = new BinaryBlock(intermediateData.additionalDataItem.Data);

                string name = raw.GetAsciiString(0, 41);
                string serialNumber = raw.GetAsciiString(41, 21);

                if (!string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(serialNumber))
                {
                    summary = new ExternalDeviceSummary()
                    {
                        Name = name ?? string.Empty,
                        SerialNumber = serialNumber ?? string.Empty
                    };
                }
            }

            return summary;
        }

        /// <summary>
        /// Returns null for a null summary. Otherwise the result carries only the hex-encoded block
        /// and format version 100; its DataId is not set here.
        /// </summary>
        internal static DataProviderItem ToDataItem(IExternalDeviceSummary externalDeviceSummary)
        {
            if (externalDeviceSummary == null) return null;

            DataProviderItem dataItem = new DataProviderItem();
            BinaryBlock raw = new BinaryBlock(75);

            raw.SetAsciiString(0, 41, externalDeviceSummary.Name);
            raw.SetAsciiString(41, 21, externalDeviceSummary.SerialNumber);

            dataItem.Data = raw.ToHex();
            dataItem.DataFormatVersion = 100;

            return dataItem;
        }
    }
}
