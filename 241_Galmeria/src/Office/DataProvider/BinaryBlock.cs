/*
 * Wraps a fixed-size byte buffer that is built from hex text, from a zero-filled size, or from a
 * copy of a byte array, and then read and written at byte offsets. Integers go through
 * BitConverter in the platform's byte order. Text is stored as fixed-width ASCII or UTF-8 fields
 * padded with zero bytes, and GetString reads a field back only up to its first zero byte. An odd
 * trailing hex character is held aside by the hex constructor and added back by ToHex, so the text
 * returns with its original length. DataAdapter.Decompress builds a block from hex or bytes and
 * reads its header with DecodeToString and its payload with DecodeToByteArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// 
    /// </summary>
    public class BinaryBlock
    {
        private const string InvalidPositionErrorMessage = "IAudiogram builder: Invalid position";
        private const string ExceedsLengthErrorMessage = "exceeds the last position of the binary block";
        byte[] binaryBlockValue;
        /// <summary>
        /// Holds the last character that was cut from odd-length hex text before parsing. It is
        /// null when the trimmed text had even length, and ToHex adds it back.
        /// </summary>
        char? appendChar;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="background"></param>
        public BinaryBlock(string background)
        {
            if (background == null)
            {
                throw new ArgumentNullException("background");
            }

            //remove empty spaces
            background = background.Trim();

            //if the numnber of the letters is odd then remove the last letter
            if ((background.Length % 2) != 0)
            {
                // Example: "0A1" has length 3, so appendChar becomes '1' and only "0A" is parsed,
                // giving one byte.
                appendChar = background[background.Length - 1];
                background = background.Substring(0, background.Length - 1);
            }

            binaryBlockValue = Helper.ParseHex(background);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="size"></param>
        public BinaryBlock(int size)
        {
            if (size < 0)
            {
                throw new ArgumentOutOfRangeException("size", "size must not be less than zero");
            }
            // The buffer starts as all zero bytes, so unused parts of string fields already read
            // as terminators.
            binaryBlockValue = new byte[size];
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="bytes"></param>
        public BinaryBlock(byte[] bytes)
        {
            // A null array gives an empty block instead of throwing. Copying keeps later Set calls
            // from changing the caller's array.
            binaryBlockValue = new byte[bytes != null ? bytes.Length : 0];
            if (bytes != null)
            {
                bytes.CopyTo(binaryBlockValue, 0);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public int Size
        {
            get
            {
                // The length is fixed at construction, and no member resizes the buffer.
                return binaryBlockValue.Length;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public string ToHex()
        {
            if (appendChar == null)
            {
                return Helper.ConvertToHex(binaryBlockValue);
            }
            else
            {
                return Helper.ConvertToHex(binaryBlockValue) + appendChar.ToString();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="position"></param>
        /// <param name="value"></param>
        public void SetInt16(int position, short value)
        {
            // The two bytes must fit inside the buffer. Example: with Size 4, position 3 needs
            // index 4 and throws, while position 2 is accepted.
            if (position < 0 || position + 2 > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("position", InvalidPositionErrorMessage);
            }
            // GetInt16 reads with the same BitConverter byte order, so a value written here reads
            // back unchanged.
            BitConverter.GetBytes(value).CopyTo(binaryBlockValue, position);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public short GetInt16(int position)
        {
            if (position < 0 || position + 2 > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("position", InvalidPositionErrorMessage);
            }
            return BitConverter.ToInt16(binaryBlockValue, position);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="position"></param>
        /// <param name="value"></param>
        public void SetInt32(int position, int value)
        {
            if (position < 0 || position + 4 > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("position", InvalidPositionErrorMessage);
            }
            BitConverter.GetBytes(value).CopyTo(binaryBlockValue, position);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public int GetInt32(int position)
        {
            if (position < 0 || position + 4 > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("position", InvalidPositionErrorMessage);
            }
            return BitConverter.ToInt32(binaryBlockValue, position);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="position"></param>
        /// <param name="charsCount"></param>
        /// <param name="value"></param>
        /// <remarks>Default encoding (ASCII) will be used for encoding</remarks>
        public void SetAsciiString(int position, int charsCount, string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                value = string.Empty;
            }

            if (charsCount < 0)
            {
                throw new ArgumentOutOfRangeException("charsCount", "Cannot copy a negative number of characters");
            }

            // Casting to long keeps a large position plus charsCount from wrapping past
            // int.MaxValue and passing the check.
            if (position < 0 || (long)position + charsCount > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("position + charsCount " + ExceedsLengthErrorMessage);
            }

            var ascii = Encoding.ASCII;
            byte[] actualBytes = ascii.GetBytes(value);
            // A value longer than the field is cut to charsCount bytes. In that case the loop
            // below does not run, so the field ends with no zero byte.
            int copiedBytes = Math.Min(actualBytes.Length, charsCount);
            Array.ConstrainedCopy(actualBytes, 0, binaryBlockValue, position, copiedBytes);

            // Value is null terminated
            for (int i = actualBytes.Length; i < charsCount; i++)
            {
                // Example: value "AB" with charsCount 5 copies two bytes and then zeroes bytes 2
                // to 4 of the field.
                binaryBlockValue[position + i] = 0;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="position"></param>
        /// <param name="bytesCount"></param>
        /// <param name="value"></param>
        /// <remarks>Default encoding (UTF8) will be used for encoding</remarks>
        public void SetUtf8String(int position, int bytesCount, string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                value = string.Empty;
            }

            if (bytesCount < 0)
            {
                throw new ArgumentOutOfRangeException("bytesCount",
                                                      "Cannot copy a negative number of bytes");
            }

            if (position < 0 || (long)position + bytesCount > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("position + bytesCount " + ExceedsLengthErrorMessage);
            }

            var utf8 = Encoding.UTF8;
            byte[] actualBytes = utf8.GetBytes(value);

            // Make sure UTF-8 characters aren't cut in half 
            int actualCopiedBytes = bytesCount;
            // If the first byte left out is a continuation byte, the cut falls inside a character,
            // so the count walks back to that character's lead byte and drops the whole character.
            // Example: "aé" encodes as 61 C3 A9. With bytesCount 2, index 2 holds A9, which is a
            // continuation byte, so the walk stops at the lead byte C3 at index 1. Only "a" is
            // copied, and byte 1 is zeroed.
            if (actualBytes.Length > bytesCount && IsUtf8ContinuationByte(actualBytes[actualCopiedBytes]))
            {
                for (; actualCopiedBytes > 0 && !IsUtf8LeadByte(actualBytes[actualCopiedBytes]); actualCopiedBytes--)
                {
                }
            }

            // The Min covers values shorter than the field, where actualCopiedBytes still equals
            // bytesCount.
            int copiedBytes = Math.Min(actualBytes.Length, actualCopiedBytes);
            Array.ConstrainedCopy(actualBytes, 0, binaryBlockValue, position, copiedBytes);

            // Value is null terminated
            for (int i = copiedBytes; i < bytesCount; i++)
            {
                // Padding starts at the copied length, so any bytes left out of a trimmed
                // character are zeroed as well.
                binaryBlockValue[position + i] = 0;
            }
        }

        private static bool IsUtf8ContinuationByte(byte value)
        {
            // Matches the bit pattern 10xxxxxx, which every byte after the first in a multi-byte
            // UTF-8 character has.
            return ((value & 0xC0) == 0x80); //// 10000000
        }

        private static bool IsUtf8LeadByte(byte value)
        {
            // Matches 11xxxxxx, the first byte of a multi-byte character. Plain ASCII bytes
            // (0xxxxxxx) match neither test.
            return ((value & 0xC0) == 0xC0); //// 11000000
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="position"></param>
        /// <param name="hexCode"></param>
        public void SetHexString(int position, string hexCode)
        {
            // The parsed bytes overwrite the buffer starting at position. Array.CopyTo throws when
            // they do not fit.
            Helper.ParseHex(hexCode).CopyTo(binaryBlockValue, position);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="position"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public string GetAsciiString(int position, int length)
        {
            return GetString(position, length, Encoding.ASCII);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="position"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public string GetUtf8String(int position, int length)
        {
            return GetString(position, length, Encoding.UTF8);
        }

        private string GetString(int position, int length, Encoding encoding)
        {
            // A position equal to Size is allowed only together with length 0, which returns an
            // empty string.
            if (position < 0 || position > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("position");
            }
            if (length < 0 || length > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("length");
            }
            if ((long)position + length > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("position + length " + ExceedsLengthErrorMessage);
            }

            if (length == 0)
            {
                return string.Empty;
            }

            // Only the requested window is searched for a zero byte. Example: bytes 41 42 00 43
            // read at position 0 with length 4 find the zero at index 2, so "AB" is returned.
            var nullTerminateIndex = Array.IndexOf(binaryBlockValue, (byte)0, position, length);
            if (nullTerminateIndex != -1)
            {
                length = nullTerminateIndex - position;
            }
            return encoding.GetString(binaryBlockValue, position, length);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public string DecodeToString()
        {
            // The whole buffer is decoded, including any zero bytes. DataAdapter.Decompress
            // removes zero characters from this result itself when the data has no compression
            // header.
            return Helper.BytesToAsciiString(binaryBlockValue);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="position"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public byte[] DecodeToByteArray(int position, int size)
        {
            if (position < 0 || position > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("position");
            }
            if (size < 0 || size > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("size");
            }
            if ((long)position + size > binaryBlockValue.Length)
            {
                throw new ArgumentOutOfRangeException("position + size " + ExceedsLengthErrorMessage);
            }

            var bytes = new byte[size];
            // ConstrainedCopy copies all of the bytes or none of them. The checks above already
            // guarantee the range fits.
            Array.ConstrainedCopy(binaryBlockValue,
                                  position,
                                  bytes, 
                                  0,
                                  size);

            return bytes;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public byte[] GetAllBytes()
        {
            // ToArray returns a new array, so callers cannot change the block through the result.
            return binaryBlockValue.ToArray();
        }
    }
}
