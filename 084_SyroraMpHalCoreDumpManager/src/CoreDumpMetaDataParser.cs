using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using System;
using System.IO;
using System.Linq;

namespace Syrora.MpHal.CoreDumpManager
{
    /// <summary>
    /// Provides access to the core dump metadata.
    /// </summary>
    public class CoreDumpMetaDataParser
    {
        /// <summary>
        /// Lookup table for the MSB-first CRC, built once per instance and read by every call to
        /// CalculateCrc32.
        /// </summary>
        private readonly uint[] CrcTable;

        /// <summary>
        /// Creates an instance of the CoreDumpMetaDataParser.
        /// </summary>
        public CoreDumpMetaDataParser()
        {
            CrcTable = CreateCrcTable();
        }

        /// <summary>
        /// Determines if the core dump has metadata
        /// </summary>
        /// <param name="coreDump">Core dump to determine e.g. from <see cref="ICoreDumpManager.GetCoreDumpData"/></param>
        /// <returns>True if the core dump contains metadata and the core dump can be extracted</returns>
        public bool CoreDumpHasMetaData(byte[] coreDump)
        {
            // Requires more than 4 bytes, so a dump that is only the marker counts as having no
            // metadata.
            return (coreDump.Length > 4) && coreDump.Take(4).SequenceEqual(
                            new byte[] { 0x8B, 0xAD, 0xF0, 0x0D });
        }

        /// <summary>
        /// Extracts the meta data from a core dump. 
        /// </summary>
        /// <param name="coreDump">Core dump to extract the meta data from e.g. from <see cref="ICoreDumpManager.GetCoreDumpData"/></param>
        /// <returns>Returns the parsed on-device metadata</returns>
        /// <exception cref="InvalidOperationException">Thrown if the core dump parsed in have no metadata (magic word is not present of header CRC is mismatching)</exception>
        public CoreDumpMetaData ExtractMetaDataFromCoreDump(byte[] coreDump)
        {
            // A dump shorter than the fields read here makes BinaryReader throw
            // EndOfStreamException rather than InvalidOperationException.
            using (var reader = new BinaryReader(new MemoryStream(coreDump)))
            {
                var metaData = new CoreDumpMetaData();

                byte[] magicWord = reader.ReadBytes(4);
                if (!magicWord.SequenceEqual(new byte[]{ 0x8B, 0xAD, 0xF0, 0x0D }))
                {
                    throw new InvalidOperationException("Incorrect magic word in coredump header");
                }

                // First byte is the major part and second byte the minor part, e.g. 0x01 0x02
                // gives 1.2.
                metaData.FormatVersion = new Version(reader.ReadByte(), reader.ReadByte());
                
                // The header length includes the trailing 4-byte CRC, so the checksum below covers
                // HeaderLength - 4 bytes from the start of the dump.
                metaData.HeaderLength = reader.ReadByte();

                metaData.GenericModelUid = reader.ReadUInt32BE();
                metaData.HardwarePlatformConfiguration = reader.ReadUInt32BE();

                byte applicationType = reader.ReadByte();
                // Any byte other than these three values stops parsing with an exception instead
                // of a default type.
                switch (applicationType) {
                    case 0x00:
                        metaData.ApplicationType = ApplicationType.Production;
                        break;
                    case 0x01:
                        metaData.ApplicationType = ApplicationType.Test;
                        break;
                    case 0xFF:
                        metaData.ApplicationType = ApplicationType.Service;
                        break;
                    default:
                        throw new InvalidOperationException($"Unknown application type in coredump header: {applicationType}");
                }
                

                // Metax package UID
                metaData.PackageUid = (PackageType)reader.ReadUInt32BE();

                // Release package version
                int version = reader.ReadByte();
                // The three bytes become the first three version parts, e.g. 0x02 0x05 0x01 gives
                // 2.5.1.
                int major = reader.ReadByte();
                int minor = reader.ReadByte();
                metaData.ReleasePackageVersion = new Version(version, major, minor);

                // Configuration package checksum
                metaData.ConfigurationPackageChecksum = reader.ReadUInt32BE();

                // ES Platform checksum used on the device
                metaData.ESPlatformChecksum = reader.ReadUInt32BE();

                // Firmware checksum of the device running
                metaData.FirmwareChecksum = reader.ReadUInt32BE();

                // Length of encodedcoredump
                metaData.EncodedCoreDumpDataLength = reader.ReadUInt32BE();

                // Read the HeaderCRC
                metaData.HeaderCRC = reader.ReadUInt32BE();

                // Check the CRC at the end is valid
                if (metaData.HeaderCRC != CalculateCrc32(coreDump.Take(metaData.HeaderLength - 4).ToArray()))
                {
                    throw new InvalidOperationException("Mismatching CRC for meatadata header");
                }

                return metaData;
            }
        }

        /// <summary>
        /// Calculates a 32-bit CRC (e.g. used to check on-device coredump meta data headers)
        /// as specified by AUTOSAR for HIID header (also described by the CRC-32/BZIP2 variant).
        /// </summary>
        public uint CalculateCrc32(byte[] data)
        {
            // Starts at all ones and inverts the register before returning, so the result is the
            // complement of the register value.
            uint crc = 0xFFFFFFFF;
            // Each byte is widened to uint, so the xor below takes only its low 8 bits.
            foreach (uint dataByte in data)
            {
                uint pos = ((crc >> 24) ^ dataByte) & 0xFF;
                // Shifting out the top byte and xoring in the table entry processes one input
                // byte, most significant bit first.
                crc = ((crc << 8) & 0xFFFFFF00) ^ CrcTable[pos];
            }
            return ~crc;
        }

        private uint[] CreateCrcTable()
        {
            uint poly = 0x04C11DB7;
            uint[] crcTable = new uint[256];

            for (uint i = 0; i < 256; ++i)
            {
                // Puts the byte in the top 8 bits so that the eight shifts below run it through
                // the polynomial from the top bit down.
                uint tmp = i << 24;
                for (uint j = 8; j > 0; --j)
                {
                    tmp = ((tmp & 0x80000000) != 0) ? (tmp << 1) ^ poly : tmp << 1;
                }
                crcTable[i] = (tmp & 0xffffffff);
            }

            return crcTable;
        }
    }

    /// <summary>
    /// Extension methods used to easily read the big-endian data in the on-device coredump metadata header
    /// </summary>
    static class BigEndianExtensions
    {
        /// <summary>
        /// Reads the next 4 bytes and use them to return a new 32-bit unsigned integer using big endian (network byte order)
        /// </summary>
        /// <param name="reader"><see cref="BinaryReader"/> to extract the bytes from</param>
        /// <returns>Returns the next 32-bit unsigned integer</returns>
        public static uint ReadUInt32BE(this BinaryReader reader)
        {
            // BitConverter follows the host byte order, so reversing the bytes gives big-endian
            // only on a little-endian host. Fewer than 4 remaining bytes make ToUInt32 throw.
            return BitConverter.ToUInt32(reader.ReadBytes(4).Reverse().ToArray(), 0);
        }
    }

}
