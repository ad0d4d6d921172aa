namespace CosmosTranslators
{
    /// <summary>
    /// The CRC-8 of the Nautilus and Alveo links: polynomial 0x07, most significant bit first,
    /// the running value passed in and returned.
    /// </summary>
    public static class CRC8
    {
        public static byte AccumulateCrc8(byte Data, byte Crc)
        {
            for (int i = 8; i > 0; i--)
            {
                byte tmp = (byte)(Crc ^ Data);
                Data <<= 1;
                Crc <<= 1;

                if ((tmp & 0x80) == 0x80)
                    Crc ^= 0x07;
            }

            return Crc;
        }

        public static byte ComputeCrc8(byte[] Data, byte Crc)
        {
            if (Data != null)
            {
                foreach (byte b in Data)
                    Crc = AccumulateCrc8(b, Crc);
            }
            return Crc;
        }
    }
}
