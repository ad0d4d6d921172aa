using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Noah header parser class
    /// </summary>
    public static class NhaHeaderParser
    {
        /// <summary>
        /// Reads the measurement conditions.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <returns></returns>
        public static NoahAudiogramMeasurementDetails ReadMeasurementConditions(byte[] header)
        {
            // Convert the byte array to a short array
            List<short> convertedHeader = ConvertToInt16(header);
            // The header is read as consecutive 16-bit words, so word index n starts at byte 2n;
            // word 32 needs at least 66 header bytes or the list indexer throws
            // ArgumentOutOfRangeException.
            return new NoahAudiogramMeasurementDetails
            {
                Signal1 = (NoahConditions.SignalType)convertedHeader[0],
                Signal2 = (NoahConditions.SignalType)convertedHeader[1],
                SignalOutput1 = (NoahConditions.SignalOutput)convertedHeader[8],
                SignalOutput2 = (NoahConditions.SignalOutput)convertedHeader[9],
                MeasuredEar = GetMeasuredEarSide((NoahConditions.SignalOutput)convertedHeader[8]), //// For audiograms, the active earside is based on the SignalOutput
                HearingInstrumentCondition1 = (NoahConditions.HearingInstrumentCondition)convertedHeader[32],
                HearingInstrumentCondition2 = (NoahConditions.HearingInstrumentCondition)convertedHeader[33]
            };
        }

        /// <summary>
        /// Retrieves measured ear side using signal output.
        /// </summary>
        /// <param name="signalOutput">The signal output.</param>
        /// <returns>Measured ear side.</returns>
        private static NoahConditions.EarSide GetMeasuredEarSide(NoahConditions.SignalOutput signalOutput)
        {
            // Any output value not listed below, including values outside the enum, falls through
            // to Undefined.
            switch (signalOutput)
            {
                case NoahConditions.SignalOutput.AirConductionLeft:
                case NoahConditions.SignalOutput.BoneConductionLeft:
                case NoahConditions.SignalOutput.FreeFieldLeft:
                case NoahConditions.SignalOutput.InsertPhonesLeft:
                    return NoahConditions.EarSide.Left;
                case NoahConditions.SignalOutput.AirConductionRight:
                case NoahConditions.SignalOutput.BoneConductionRight:
                case NoahConditions.SignalOutput.FreeFieldRight:
                case NoahConditions.SignalOutput.InsertPhonesRight:
                    return NoahConditions.EarSide.Right;
                case NoahConditions.SignalOutput.AirConductionBin:
                case NoahConditions.SignalOutput.BoneConductionBin:
                case NoahConditions.SignalOutput.FreeFieldBin:
                case NoahConditions.SignalOutput.InsertPhonesBin:
                    return NoahConditions.EarSide.Binaural;
            }

            return NoahConditions.EarSide.Undefined;
        }

        /// <summary>
        /// Turn byte array into a short array so it could be read as int16 object
        /// </summary>
        /// <param name="headerBytes">byte array</param>
        /// <returns>List of the short</returns>
        private static List<short> ConvertToInt16(byte[] headerBytes)
        {
            // An odd trailing byte is dropped because the loop stops before the last unpaired
            // byte; an empty array gives an empty list.
            var variablesAmount = headerBytes.Count();
            List<short> convertedHeader = new List<short>(variablesAmount);
            for (int i = 0; i < variablesAmount - 1; i = i + 2)
            {
                byte[] smallBytes = new byte[2];
                smallBytes[0] = headerBytes[i];
                smallBytes[1] = headerBytes[i + 1];
                // BitConverter uses the machine's byte order, so on little-endian hosts bytes
                // 0x01,0x00 become 1.
                convertedHeader.Add(BitConverter.ToInt16(smallBytes, 0));
            }

            return convertedHeader;
        }
    }
}
