/*
 * Holds the fields of an eight-byte datagram header and computes a CRC8 over them with
 * CRC8.AccumulateCrc8, feeding Size as two bytes and then the six byte fields in declaration
 * order. The constructor calls Reset, which zeroes every field.
 */
using System;
using System.Text;

namespace CosmosTranslators
{
    public class Nautilus2DatagramHeader
    {
        /// <summary>
        /// Only the low 16 bits of Size reach the CRC, because it is cast to UInt16 first.
        /// </summary>
        public int Size;
        public byte Info;
        public byte ID;
        public byte Src;
        public byte Dest;
        public byte SegCnt;
        public byte SegNo;

        /// <summary>
        /// 0x18 covers bits 3 and 4, so masking and shifting right by 3 gives 0–3, one value per
        /// CompressionTypeNames entry; 0x08 gives 1.
        /// </summary>
        public const byte CompressionTypeMask = 0x18;
        public const byte CompressionTypePos  = 0x03;

        public Nautilus2DatagramHeader() 
        {
           Reset();
        }

        public void Reset()
        {
            Size = 0;
            Info = 0;
            ID = 0;
            Src = 0;
            Dest = 0;
            SegCnt = 0;
            SegNo = 0;
        }

        // Compression type names
        public static string[] CompressionTypeNames = {"RAW","RLE","",""};


        // calculates crc8 value over the 8 bytes of the Header
        public byte CalcuateCRC8(byte InitialCRCValue)
        {
            byte crcValue = InitialCRCValue;
            // BitConverter uses host byte order, so sizeBytes[0] is the low byte only on
            // little-endian machines.
            byte[] sizeBytes = BitConverter.GetBytes((UInt16)Size);
            crcValue = CRC8.AccumulateCrc8(sizeBytes[0], crcValue);
            crcValue = CRC8.AccumulateCrc8(sizeBytes[1], crcValue);
            crcValue = CRC8.AccumulateCrc8(Info, crcValue);
            crcValue = CRC8.AccumulateCrc8(ID, crcValue);
            crcValue = CRC8.AccumulateCrc8(Src, crcValue);
            crcValue = CRC8.AccumulateCrc8(Dest, crcValue);
            crcValue = CRC8.AccumulateCrc8(SegCnt, crcValue);
            crcValue = CRC8.AccumulateCrc8(SegNo, crcValue);
            return crcValue;
        }

        public int HeaderSize
        {
            get
            {
                // Two Size bytes plus six single-byte fields make eight.
                return 8;
            }
        }

    }

}
