/*
 * Appends encoded fields to a bit list, most significant bit first, and packs that list into
 * bytes. Integer writers keep the low numberOfBits bits of a 32-bit big-endian value, which lets
 * fields of odd widths sit back to back, while binary, string and CBOR writers add eight bits per
 * byte in order. Each Put method pops its arguments from the top of the stack in declared order.
 * ToByteArray is the final step and turns the finished bit list into the payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal abstract class EncoderBase
    {
        private protected void PutDataBoolean(Stack<object> argumentsStack,
                                    List<bool> payload)
        {
            // The argument must be a boxed bool and takes exactly one bit.
            bool boolean = (bool)argumentsStack.Pop();

            payload.Add(boolean);
        }

        private protected void PutDataCborBinary(ILogger logger,
                                       string operationName,
                                       Stack<object> argumentsStack,
                                       List<bool> payload)
        {
            // The argument must be a dictionary; it is serialized as one CBOR item whose bytes are
            // appended unchanged.
            var cborData = (IReadOnlyDictionary<string, object>)argumentsStack.Pop();
            byte[] data = Cbor.CborSerializer.Serialize(cborData);
            AppendBytes(payload, data, data.Length);
            // Both dumps are logged only when a logger is given and debug output is enabled.
            if (logger is not null && logger.IsDebugEnabled)
            {
                logger.Debug(() => operationName + ": Dictionary: " + string.Join(" ", System.Text.Json.JsonSerializer.Serialize(cborData)));
                logger.Debug(() => operationName + ": CBOR binary: " + string.Join(" ", data.Select(x => x.ToString("X2"))));
            }
        }

        private protected void PutDataBinary(Stack<object> argumentsStack,
                                   List<bool> payload)
        {
            // Only the bytes are written, not their length, so the decoder must get the length as
            // an argument or read to the end.
            var binary = (byte[])argumentsStack.Pop();

            AppendBytes(payload, binary, binary.Length);
        }

        private protected void PutDataUInt(Stack<object> argumentsStack,
                                 List<bool> payload)
        {
            int numberOfBits = (int)argumentsStack.Pop();
            // No range check is made: only the low numberOfBits bits are kept, so 18 in 4 bits is
            // written as 0010.
            int data = (int)argumentsStack.Pop();

            AppendUInt(payload, data, numberOfBits);
        }

        private protected void PutDataInt(Stack<object> argumentsStack,
                                List<bool> payload)
        {
            int numberOfBits = (int)argumentsStack.Pop();
            int data = (int)argumentsStack.Pop();
            // Signed fields are limited to 8, 16, 24 or 32 bits and to that width's range before
            // any bit is appended.
            ValidateIntInput(data, numberOfBits);
            AppendInt(payload, data, numberOfBits);
        }

        private protected void PutDataVectorUInt(Stack<object> argumentsStack,
                                       List<bool> payload)
        {
            int numberOfBits = (int)argumentsStack.Pop();
            // Only the elements are written, not their count, so decoding needs the count supplied
            // as a step argument.
            int[] data = (int[])argumentsStack.Pop();

            foreach (int number in data)
            {
                AppendUInt(payload, number, numberOfBits);
            }
        }

        private protected void PutDataMatrix(Stack<object> argumentsStack,
                                   List<bool> payload)
        {
            int[][] matrix = (int[][])argumentsStack.Pop();
            var cborArray = new Dahomey.Cbor.ObjectModel.CborArray();
            // Each row becomes its own CBOR array inside an outer array, so rows of different
            // lengths come back as a jagged int[][].
            foreach (int[] innerArray in matrix)
            {
                var innerCborArray = new Dahomey.Cbor.ObjectModel.CborArray();
                foreach (int number in innerArray)
                {
                    innerCborArray.Add(number);
                }
                cborArray.Add(innerCborArray);
            }

            byte[] data = Cbor.CborSerializer.SerializeCborValue(cborArray);
            AppendBytes(payload, data, data.Length);
        }

        private protected void PutDataVector(Stack<object> argumentsStack,
                                   List<bool> payload)
        {
            var array = (int[])argumentsStack.Pop();
            var cborArray = new Dahomey.Cbor.ObjectModel.CborArray();
            foreach (int number in array)
            {
                cborArray.Add(number);
            }
            byte[] data = Cbor.CborSerializer.SerializeCborValue(cborArray);
            AppendBytes(payload, data, data.Length);
        }

        private protected void PutDataString(Stack<object> argumentsStack,
                                   List<bool> payload)
        {
            var stringArgument = (string)argumentsStack.Pop();
            byte[] stringBytes = System.Text.Encoding.UTF8.GetBytes(stringArgument);
            // The extra slot is zero by default, giving the single terminating zero byte the
            // decoder requires as the last payload byte.
            var stringBytesWithEnding = new byte[stringBytes.Length + 1];
            stringBytes.CopyTo(stringBytesWithEnding, 0);

            AppendBytes(payload, stringBytesWithEnding, stringBytesWithEnding.Length);
        }

        private static void AppendBytes(List<bool> payload, byte[] data, int numberOfBytes)
        {
            // numberOfBytes bounds both the bit buffer and the span, so callers pass data.Length
            // to write every byte.
            bool[] bytePart = new bool[numberOfBytes * 8];
            int bitIndex = 0;

            Span<byte> bytes = data.AsSpan(0, numberOfBytes);
            for (int index = 0; index < bytes.Length; index++)
            {
                byte current = bytes[index];
                foreach (bool bit in ToBits(current))
                {
                    bytePart[bitIndex++] = bit;
                }
            }
            payload.AddRange(bytePart);
        }

        private static void AppendUInt(List<bool> payload, int data, int numberOfBits)
        {
            var bytes = new[]
                {
                    (byte)(data >> 24),
                    (byte)(data >> 16),
                    (byte)(data >> 8),
                    (byte)data
                };

            // Big-endian bytes expanded most significant bit first put bit 31 first, so skipping
            // 32 - numberOfBits keeps the low bits: 5 in 4 bits yields 0101.
            IEnumerable<bool> number = bytes.SelectMany(ToBits).Skip(32 - numberOfBits);

            payload.AddRange(number);
        }

        private static void ValidateIntInput(int data, int numberOfBits)
        {
            // A 32-bit field needs no range test below, since every int fits.
            switch (numberOfBits)
            {
                case 8:
                case 16:
                case 24:
                case 32:
                    break;
                default:
                    throw new InvalidOperationException($"Number of bits must be 8, 16, 24 or 32. Number of bits received was: {numberOfBits}");
            }

            if (numberOfBits == 8)
            {
                if (data > 127 || data < -128)
                {
                    throw new InvalidOperationException($"When using 8 bits, input data must be between -128 and 127. Data was {data}");
                }
            }

            if (numberOfBits == 16)
            {
                if (data > 32767 || data < -32768)
                {
                    throw new InvalidOperationException($"When using 16 bits, input data must be between -32768 and 32767. Data was {data}");
                }
            }

            if (numberOfBits == 24)
            {
                if (data > 8388607 || data < -8388608)
                {
                    throw new InvalidOperationException($"When using 24 bits, input data must be between -8388608 and 8388607. Data was {data}");
                }
            }
        }

        private static void AppendInt(List<bool> payload, int data, int numberOfBits)
        {
            var bytes = new[]
                {
                    (byte)(data >> 24),
                    (byte)(data >> 16),
                    (byte)(data >> 8),
                    (byte)data
                };

            // Negative values come out in two's complement: -2 in 8 bits gives 11111110, which the
            // decoder's sign extension turns back into -2.
            IEnumerable<bool> number = bytes.SelectMany(ToBits).Skip(32 - numberOfBits);

            payload.AddRange(number);
        }

        private static bool[] ToBits(byte value)
        {
            var bits = new bool[8];
            for (int i = 0; i < 8; i++)
            {
                // Index 0 is the most significant bit, so 0xA0 becomes 1,0,1,0,0,0,0,0.
                bits[i] = (value & (1 << (7 - i))) != 0;
            }

            return bits;
        }

        internal static byte[] ToByteArray(IEnumerable<bool> bits)
        {
            ArgumentNullException.ThrowIfNull(bits, nameof(bits));

            var bitList = bits.ToList();
            int originalLength = bitList.Count;

            // Zero bits are appended up to a whole byte: 12 bits become 16 and pack into 2 bytes,
            // and an empty list gives an empty array.
            if (originalLength % 8 != 0)
            {
                int remainder = 8 - (originalLength % 8);
                bitList.AddRange(new bool[remainder]);
                originalLength += remainder;
            }

            // The length is already a multiple of 8 here, so the rounding leaves it unchanged.
            int roundedLength = ((originalLength + (8 - 1)) / 8) * 8;
            var roundedBits = new bool[roundedLength];
            bitList.CopyTo(roundedBits, 0);

            var byteList = new List<byte>();

            for (int i = 0; i < roundedLength; i += 8)
            {
                byte val = 0;

                for (int j = 0; j < 8; j++)
                {
                    if (roundedBits[i + j])
                    {
                        // Bit j of each group goes to position 7 - j, matching ToBits, so the
                        // first bit becomes the top bit of its byte.
                        val |= (byte)(1 << (7 - j));
                    }
                }

                byteList.Add(val);
            }

            return [.. byteList];
        }
    }
}
