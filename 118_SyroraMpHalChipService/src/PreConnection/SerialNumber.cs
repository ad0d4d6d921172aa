/*
 * Builds a value from a Format and a Number limited to 28 bits, taking either a serial string or
 * four numeric values. Two instances are equal only when both fields match. Null, empty or
 * wrong-length input gives zero for both.
 */
using System;
using System.Globalization;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.PreConnection
{
    public class SerialNumber : IEquatable<SerialNumber>
    {
        public SerialNumber(string serial)
        {
            if (string.IsNullOrEmpty(serial))
            {
                Number = 0;
                Format = 0;
                return;
            }

            // A leading digit means decimal parsing. For "12345", Number is 12345 and Format is
            // the length, 5. The length check runs after conversion, so a bad length throws only
            // once parsing has succeeded.
            if (Char.IsDigit(serial[0]))
            {
                var number = Convert.ToUInt32(serial,CultureInfo.InvariantCulture);
                Number = (int)number&0x0fffffff;

                Format = serial.Length;
                if (Format > 8 || Format < 4)
                {
                    throw new ArgumentException("S/N is not with in valid range from 4 to 8 digits.", "serial");
                }
            }
            else
            {
                // Other strings are turned into binary text by the helper, prefixed with "01" and
                // parsed in base 2. Format 1 marks this path.
                Number = Convert.ToInt32(SerialNumberHelper.ConvertNewSnToBinary(serial).Insert(0, "01"), 2);
                Format = 1;
            }
        }

        public SerialNumber(double[] serial)
        {
            if (serial == null || serial.Length != 4)
            {
                Number = 0;
                Format = 0;
                return;
            }
            
            // Element 0 is the most significant byte, and Format is its high nibble, which the
            // mask strips from Number. For example, {0x52,0,0,1} gives Format 5 and Number
            // 0x02000001.
            var temp = (int) serial[3] + ((int) serial[2] << 8) + ((int) serial[1] << 16) + ((int) serial[0] << 24);
            Number = temp & 0x0fffffff;
            Format = (int) serial[0] >> 4;
        }

        public int Format { get; }

        public int Number { get; }

        public override bool Equals(object obj)
        {
            return Equals(obj as SerialNumber);
        }

        public bool Equals(SerialNumber other)
        {
            return other != null && Format == other.Format && Number == other.Number;
        }

        public override int GetHashCode()
        {
            return Format * 397 ^ Number;
        }
    }
}
