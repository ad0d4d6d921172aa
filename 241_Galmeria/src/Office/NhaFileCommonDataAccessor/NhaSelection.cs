/*
 * Converts an instrument summary to and from a fixed 144-long binary block. The block holds a
 * UTF-8 name at offset 0 (41 long) and an ASCII serial number at offset 112 (21 long), with format
 * version 100. ToDataItem writes the block for export, and ToInstrumentSummary parses it back from
 * additionalDataItem on import.
 */
using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    internal static class NhaSelection
    {
        /// <summary>
        /// Returns null unless additionalDataItem is a SelectionData item with data at least 144
        /// long and a non-empty name or serial number. Unlike the remote control reader, the
        /// strings are passed on as read, without replacing null with empty.
        /// </summary>
        internal static InstrumentSummary ToInstrumentSummary(IntermediateDataItem intermediateData)
        {
            InstrumentSummary summary = null;

            if (intermediateData.additionalDataItem != null
                && intermediateData.additionalDataItem.DataId == DataItemId.SelectionData
                && intermediateData.additionalDataItem.Data.Length >= 144)
            {
                BinaryBlock raw = new BinaryBlock(intermediateData.additionalDataItem.Data);

                string name = raw.GetUtf8String(0,41);
                string serialNumber = raw.GetAsciiString(112, 21);

                if (!string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(serialNumber))
                {
                    summary = new InstrumentSummary()
                    {
                        Name = name ,
                        SerialNumber = serialNumber 
                    };
                }
            }

            return summary;
        }

        /// <summary>
        /// Returns null for a null summary. Otherwise it returns a new item holding the hex-encoded
        /// block with format version 100; no other field is set here.
        /// </summary>
        internal static DataProviderItem ToDataItem(IInstrumentSummary instrumentSummary)
        {
            if (instrumentSummary == null) return null;

            DataProviderItem dataItem = new DataProviderItem();
            BinaryBlock raw = new BinaryBlock(144);

            raw.SetUtf8String(0, 41, instrumentSummary.Name);
            raw.SetAsciiString(112, 21, instrumentSummary.SerialNumber);

            dataItem.Data = raw.ToHex();
            dataItem.DataFormatVersion = 100;

            return dataItem;
        }
    }
}
