using System;
using System.Collections.Generic;
using System.Text;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// Converts serial numbers between text and binary forms.
    /// </summary>
    public static class SerialNumberHelper
    {
        /// <summary>
        /// Describes the mapping from serial number characters to five bit binary representations.
        /// Invalid characters map to absent keys.
        /// </summary>
        private static readonly Dictionary<char, String> dict = new Dictionary<char, String>
        {
            { '0', "00000" },
            { '1', "00001" },
            { '2', "00010" },
            { '3', "00011" },
            { '4', "00100" },
            { '5', "00101" },
            { '6', "00110" },
            { '7', "00111" },
            { '8', "01000" },
            { '9', "01001" },
            { 'A', "01010" },
            { 'B', "01011" },
            { 'C', "01100" },
            // D is invalid, i omitted it on purpose
            { 'E', "01101" },
            { 'F', "01110" },
            { 'G', "01111" },
            { 'H', "10000" },
            { 'I', "10001" },
            { 'J', "10010" },
            { 'K', "10011" },
            { 'L', "10100" },
            { 'M', "10101" },
            { 'N', "10110" },
            // O is invalid, i omitted it on purpose
            { 'P', "10111" },
            { 'R', "11000" },
            { 'S', "11001" },
            { 'T', "11010" },
            { 'U', "11011" },
            { 'V', "11100" },
            { 'W', "11101" },
            { 'X', "11110" },
            // Y is invalid, i omitted it on purpose
            { 'Z', "11111" }
        };

        /// <summary>
        /// Returns 5 bits per character, so a 10-character serial gives a 50-character string of
        /// '0' and '1'. Lowercase letters and any character missing from the table throw
        /// KeyNotFoundException.
        /// </summary>
        public static String ConvertNewSnToBinary(String serial)
        {
            StringBuilder sb = new StringBuilder();

            if (string.IsNullOrEmpty(serial))
            {
                throw new ArgumentException("Invalid S/N");
            }

            foreach (var c in serial)
            {
                sb.Append(dict[c]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Format 1 returns the serial unchanged. Format 8 adds 0x80 to the highest byte on
        /// little-endian hosts, which sets the sign bit when it is clear. For example, 5 becomes
        /// 0x80000005. Any other format throws.
        /// </summary>
        public static int Combine(int format, int serial)
        {
            if (format == 1)
                return serial;
            else if (format == 8)
            {
                var data = BitConverter.GetBytes(serial);
                // Byte addition wraps, so if the top bit is already set it is cleared instead.
                data[3] += 0x80;
                return BitConverter.ToInt32(data, 0);
            }

            throw new NinjagoException($"Invalid S/N format: {format}");
        }
    }
}
