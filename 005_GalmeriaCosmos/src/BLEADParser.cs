/*
 * Splits a BLE advertising payload into length-type-data structures and returns one Result per
 * structure in payload order. A single cursor walks the array: a length byte, a type byte, then
 * the data bytes, with the length cut down when it runs past the end. Every structure gets a hex
 * dump and a copy of its data. Flags, local names and manufacturer data are also decoded into
 * readable text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Galmeria.Cosmos
{
    public static class BLEADParser
    {
        /// <summary>
        /// Data is a separate copy of the bytes, DataRaw is their hex dump with dashes, and
        /// DataReadable holds decoded text when the type is known or the hex dump otherwise.
        /// </summary>
        public struct Result
        {
            public byte Type;
            public string TypeName;
            public byte[] Data;
            public string DataReadable;
            public string DataRaw;
        }

        private static string ToYesNoString(bool value)
        {
            if (value == false)
                return "No";
            else
                return "Yes";
        }

        public static List<Result> Parse(byte[] data)
        {
            List<Result> results = new List<Result>();

            int pos = 0;
            while (pos < data.Length)
            {
                // A lone length byte at the end of the array has no type and is dropped, and the
                // loop ends. A zero length wraps to 255 when decremented (default unchecked
                // context) and is then clamped, so that structure takes every remaining byte.
                byte length = data[pos++];

                // enough room for a type?
                if (pos < data.Length)
                {
                    byte type = data[pos++];
                    length--; // the length includes the type so we subtract that

                    string typeName;
                    string readable;

                    // try to get a name out of the type
                    if (Enum.IsDefined(typeof(BluetoothAssignedNumbers.GAP), type))
                        typeName = Enum.GetName(typeof(BluetoothAssignedNumbers.GAP), type);
                    else
                        typeName = String.Format("0x{0:X2}", type);

                    // Clamps truncated input: with 5 bytes in total, the cursor at 2 and length
                    // 10, the length becomes 3.
                    if (length + pos > data.Length)
                        length = (byte)(data.Length - pos);    

                    // give the raw data in a readable form
                    readable = BitConverter.ToString(data, pos, length);                    

                    // parse the data sections that we know about
                    switch ((BluetoothAssignedNumbers.GAP)type)
                    {
                        // Bits 0 to 4 of the first data byte are read as separate yes/no flags,
                        // e.g. 0x06 gives General Discoverable and BR/EDR Not Supported. Types
                        // without a case keep the hex dump.
                        case BluetoothAssignedNumbers.GAP.Flags:
                            if (length >= 1)
                            {
                                readable =
                                    "LE Limited Discoverable Mode: " + ToYesNoString((data[pos] & 1) == 1) +
                                    "\nLE General Discoverable Mode: " + ToYesNoString((data[pos] & 2) == 2) +
                                    "\nBR/EDR Not Supported: " + ToYesNoString((data[pos] & 4) == 4) +
                                    "\nSimultaneous LE and BR/EDR (Controller): " + ToYesNoString((data[pos] & 8) == 8) +
                                    "\nSimultaneous LE and BR/EDR (Host): " + ToYesNoString((data[pos] & 16) == 16);
                            }
                            else
                                readable = "Cannot parse flags";
                            break;
                        case BluetoothAssignedNumbers.GAP.CompleteLocalName:
                        case BluetoothAssignedNumbers.GAP.ShortenedLocalName:
                            // Both name types decode the data as UTF-8.
                            readable = Encoding.UTF8.GetString(data, pos, length);
                            break;
                        case BluetoothAssignedNumbers.GAP.ManufacturerSpecific:
                            if (length >= 2)
                            {
                                // The company ID is little-endian: bytes 0x34 0x12 give 0x1234.
                                // The remaining bytes are shown as hex, or as an empty string when
                                // there are none.
                                UInt16 manufacturer = (UInt16)((data[pos]) | (data[pos + 1] << 8));
                                readable = String.Format("Company ID: {0}\nData: {1}", EnumUtil<BluetoothAssignedNumbers.CompanyIdentifiers>.Description(manufacturer), length > 2 ? BitConverter.ToString(data, pos + 2, length - 2) : "");
                            }
                            else
                                readable = "Cannot parse company ID";
                            break;
                    }

                    string raw = BitConverter.ToString(data, pos, length);
                    
                    Result result = new Result();

                    result.Type = type;
                    result.TypeName = typeName;
                    result.Data = new byte [length];
                    // Copies the bytes, so the Result does not share the caller's buffer.
                    Array.Copy(data, pos, result.Data, 0, length);
                    result.DataReadable = readable;
                    result.DataRaw = raw;

                    results.Add(result);

                    // Moves past the data to the next length byte; with clamping this can reach
                    // the array end exactly, which ends the loop.
                    pos += length;
                }
            }

            return results;
        }
    }
}
