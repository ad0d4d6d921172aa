/*
 * Converts the Data string of an intermediate item between its stored hex or compressed form and a
 * working text form, with one static adapter per kind of data. The runtime type of the AdapterArgs
 * picks the direction: AdapterInArgs decodes on read and AdapterOutArgs encodes on write. Every
 * adapter returns without change when the intermediate item is null or its dataItem is not a
 * DataProviderItem. Otherwise it changes that item in place. The Oasis adapters also create or
 * rewrite additionalDataItem, and the write path relies on what the read path stored there.
 */
using System;
using System.Text;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    internal static class NhaFileAdapters
    {
        /// <summary>
        /// Drops the first 40 hex characters (20 bytes) and decodes the rest to text, so the input
        /// must be at least 40 characters long.
        /// </summary>
        static string OasisFittingToTextString(string hexString)
        {
            return Helper.HexStringToAsciiString(hexString.Substring(40));
        }

        /// <summary>
        /// Prepends 40 '0' characters (20 zero bytes) to the hex text, which is the same header
        /// length that OasisFittingToTextString strips on read.
        /// </summary>
        static string OasisFittingToHexString(string textString)
        {
            string result = Helper.AsciiStringToHexString(textString);
            StringBuilder builder = new StringBuilder();
            //Append Zero Bytes Before Actual Data.
            result = builder.Append('0', 40) + result;

            return result;
        }

        /// <summary>
        /// On read, only Data is decoded. On write, Data is re-encoded and the additional item is
        /// replaced.
        /// </summary>
        internal static void AdaptOasisFitting(AdapterArgs adapterArgs)
        {
            if (adapterArgs.IntermediateDataItem == null)
            {
                return;
            }

            if (!(adapterArgs.IntermediateDataItem.dataItem is DataProviderItem dataItem))
            {
                return;
            }

            if (adapterArgs is AdapterInArgs )
            {
                dataItem.Data = OasisFittingToTextString(dataItem.Data);
            }

            if (adapterArgs is AdapterOutArgs )
            {
                dataItem.Data = OasisFittingToHexString(dataItem.Data);
                // Any additional item left from the read is discarded, and a new one with Data
                // "0200" and version 1 is attached.
                adapterArgs.IntermediateDataItem.additionalDataItem = new DataProviderItem { Data = "0200", DataFormatVersion = 1 };
            }
        }

        /// <summary>
        /// On read, the encoded data is split at the last NUL. The prefix goes into the additional
        /// item and the text after the NUL stays in Data. On write, the two are joined again.
        /// </summary>
        internal static void AdaptOasisSelection(AdapterArgs adapterArgs)
        {
            if (adapterArgs.IntermediateDataItem == null)
            {
                return;
            }

            if (!(adapterArgs.IntermediateDataItem.dataItem is DataProviderItem dataItem))
            {
                return;
            }

            if (adapterArgs is AdapterInArgs)
            {
                //Swap AdditionalDataItem version with current version.
                int intermediateVersion = dataItem.DataFormatVersion;

                if (adapterArgs.IntermediateDataItem.additionalDataItem != null)
                {
                    // The encoded prefix up to and including the last NUL is kept in the additional
                    // item before dataItem.Data is trimmed below. The two format versions trade places,
                    // and the write path swaps them back.
                    adapterArgs.IntermediateDataItem.additionalDataItem.Data = dataItem.Data.Substring(0, (Helper.HexStringToAsciiString(dataItem.Data).LastIndexOf("\0", StringComparison.Ordinal) + 1) * 2);
                    dataItem.DataFormatVersion = adapterArgs.IntermediateDataItem.additionalDataItem.DataFormatVersion;
                    adapterArgs.IntermediateDataItem.additionalDataItem.DataFormatVersion = intermediateVersion;
                }

                string tempData = Helper.HexStringToAsciiString(dataItem.Data);
                // Only the text after the last NUL is kept. For example, decoded "ab\0\0XY" has
                // its last NUL at index 3, which leaves "XY". With no NUL, LastIndexOf returns -1
                // and the whole text is kept.
                int indexOfLastNullValue = tempData.LastIndexOf("\0", StringComparison.Ordinal);
                dataItem.Data = tempData.Substring(indexOfLastNullValue+1);
            }
            if (adapterArgs is AdapterOutArgs)
            {
                //Swap AdditionalDataItem version with current version.
                int intermediateVersion = dataItem.DataFormatVersion;
                // This stays empty when there is no additional item, so the written data is then
                // only the hex of the text.
                string additionalDataItem = "";
                if (adapterArgs.IntermediateDataItem.additionalDataItem != null)
                {
                    additionalDataItem = adapterArgs.IntermediateDataItem.additionalDataItem.Data;
                    // The saved prefix is read out first, then the additional item's Data is reset
                    // to "0200".
                    adapterArgs.IntermediateDataItem.additionalDataItem.Data = "0200";
                    dataItem.DataFormatVersion = adapterArgs.IntermediateDataItem.additionalDataItem.DataFormatVersion;
                    adapterArgs.IntermediateDataItem.additionalDataItem.DataFormatVersion = intermediateVersion;
                }

                string tempData = Helper.AsciiStringToHexString(dataItem.Data);
                // The prefix goes in front of the hex text, which rebuilds the layout that the
                // read path split at the last NUL.
                dataItem.Data = additionalDataItem + tempData;
                
            }
        }

        internal static void AdaptOasisDefault(AdapterArgs adapterArgs)
        {
            if (adapterArgs.IntermediateDataItem == null)
            {
                return;
            }

            if (!(adapterArgs.IntermediateDataItem.dataItem is DataProviderItem dataItem))
            {
                return;
            }

            if (adapterArgs is AdapterInArgs)
            {
                // NUL characters are removed first, then everything before the first '1' is
                // dropped, so the text must contain a '1'.
                string tempData = Helper.HexStringToAsciiString(dataItem.Data).Replace("\0", "");
                int indexOf = tempData.IndexOf("1", StringComparison.Ordinal);
                dataItem.Data = tempData.Substring(indexOf);
            }
            if (adapterArgs is AdapterOutArgs)
            {
                string tempData = Helper.AsciiStringToHexString(dataItem.Data);
                dataItem.Data = tempData;

                // The written item always gets the marker Data "0" with format version 100.
                adapterArgs.IntermediateDataItem.additionalDataItem = new DataProviderItem { Data = "0", DataFormatVersion = 100 };
            }
        }

        internal static void AdaptGenieDefault(AdapterArgs adapterArgs)
        {
            if (adapterArgs.IntermediateDataItem == null)
            {
                return;
            }

            if (!(adapterArgs.IntermediateDataItem.dataItem is DataProviderItem dataItem))
            {
                return;
            }

            if (adapterArgs is AdapterInArgs)
            {
                string tempData = DataAdapter.Decompress(dataItem.Data);
                dataItem.Data = tempData;
            }
            if (adapterArgs is AdapterOutArgs)
            {
                // The compression version depends on the generation: Genie7 gets V100 and every
                // other generation gets V200.
                dataItem.Data = DataAdapter.Compress(dataItem.Data, adapterArgs.IntermediateDataItem.FittingSoftwareGeneration == FittingSoftwareGeneration.Genie7 ? CompressionVersion.V100 : CompressionVersion.V200);
            }

        }
        
        internal static void AdaptGenesisDefault(AdapterArgs adapterArgs)
        {
            if (adapterArgs.IntermediateDataItem == null)
            {
                return;
            }

            if (!(adapterArgs.IntermediateDataItem.dataItem is DataProviderItem dataItem))
            {
                return;
            }

            if (adapterArgs is AdapterInArgs)
            {
                string tempData = DataAdapter.Decompress(dataItem.Data);
                dataItem.Data = tempData;
            }
            if (adapterArgs is AdapterOutArgs)
            {
                // Writes always use V300, while reads call Decompress with no version argument.
                string tempData = DataAdapter.Compress(dataItem.Data, CompressionVersion.V300);
                dataItem.Data = tempData;
            }

        }
    }
}
