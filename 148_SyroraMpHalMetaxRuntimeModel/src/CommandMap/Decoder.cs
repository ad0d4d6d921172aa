/*
 * Turns a command's byte payload into named parameter values by walking a chain of steps. Decode
 * starts at the step named by firstStep, runs each step, and follows NextStep by name until it is
 * blank or unknown. Action steps read the next field from the payload into a decoded dictionary,
 * while assign steps copy an existing value or a constant into it. Every payload read goes through
 * DecoderBase, whose byte cursor and bit offset live on the instance, so fields are consumed
 * strictly in step order and each read starts where the previous one stopped. The result holds
 * only the definition's output parameters, taken from decoded values first and the caller's
 * parameters second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    /// <summary>
    /// The step lookup is fixed at construction, but the read cursor is instance state in
    /// DecoderBase, so each Decode on the same instance continues from wherever the previous read
    /// left the cursor.
    /// </summary>
    internal class Decoder : DecoderBase, IDecoder
    {
        private readonly BaseDefinition definition;
        private readonly string firstStep;
        private readonly IReadOnlyDictionary<string, Step> encodeSteps;

        public Decoder(BaseDefinition definition,
                       IEnumerable<Step> commandSteps,
                       string firstStep)
        {
            this.definition = definition;
            this.firstStep = firstStep;
            // ToDictionary throws ArgumentException when two steps share a name, so step names
            // must be unique within one command.
            encodeSteps = commandSteps.ToDictionary(step => step.Name, step => step);
        }

        /// <summary>
        /// Shares the source's definition and step lookup but starts with its own cursor at byte
        /// zero and bit zero; a null source leaves every field null, and Decode then returns an
        /// empty dictionary because firstStep is blank.
        /// </summary>
        public Decoder(Decoder decoder)
        {
            definition = decoder?.definition;
            firstStep = decoder?.firstStep;
            encodeSteps = decoder?.encodeSteps;
        }

        public IReadOnlyDictionary<string, object> Decode(IEnumerable<byte> payload, IReadOnlyDictionary<string, object> parameters)
        {
            return Decode(payload, parameters, null, null);
        }

        /// <summary>
        /// The logger and operation name are used only by the CBOR binary action, for a debug hex
        /// dump.
        /// </summary>
        public IReadOnlyDictionary<string, object> Decode(IEnumerable<byte> payload, IReadOnlyDictionary<string, object> parameters, ILogger logger, string operationName)
        {
            // With no first step nothing is read and the result is empty, not a dictionary of null
            // outputs.
            if (string.IsNullOrWhiteSpace(firstStep))
            {
                return new Dictionary<string, object>();
            }

            if (!encodeSteps.TryGetValue(firstStep, out Step currentStep))
            {
                throw new InvalidOperationException("first step not found: " + firstStep);
            }

            var decoded = new Dictionary<string, object>();
            // The payload is materialized once so the readers can index it through the shared
            // cursor.
            var payloadBytes = payload.ToList();
            while (currentStep != null)
            {
                // Every step, assign steps included, names a target slot; its definition supplies
                // the key written into decoded and the value type that chooses signed, unsigned or
                // array handling.
                ParameterDefinition targetParameterDefintion = definition.Parameters.GetParameter(currentStep.TargetSlot);
                string targetParameterName = targetParameterDefintion.Name;
                Type targetParameterValueType = targetParameterDefintion.ValueType;

                if (currentStep is StepAction actionStep)
                {
                    // Stack's constructor pushes items in sequence, so reversing first leaves the
                    // first argument on top and Pop returns arguments in their declared order, for
                    // example the bit width before the element count for getDataVectorUInt.
                    var argumentsStack = new Stack<object>(actionStep.GetArguments<object>(parameters).Reverse());

                    switch (actionStep.Action)
                    {
                        case "getDataInt":
                        {
                            GetDataInt(argumentsStack, payloadBytes, targetParameterValueType, decoded, targetParameterName);
                            break;
                        }
                        case "getDataUInt":
                        {
                            GetDataUInt(argumentsStack, payloadBytes, targetParameterValueType, decoded, targetParameterName);
                            break;
                        }
                        case "getDataBoolean":
                        {
                            GetDataBoolean(payloadBytes, decoded, targetParameterName);
                            break;
                        }
                        case "getDataBinary":
                        {
                            GetDataBinary(argumentsStack, payloadBytes, decoded, targetParameterName);
                            break;
                        }
                        case "getDataCBORBinary":
                        {
                            GetDataCborBinary(logger, operationName, payloadBytes, decoded, targetParameterName);
                            break;
                        }

                        case "getDataString":
                        {
                            GetDataString(payloadBytes, decoded, targetParameterName);
                            break;
                        }

                        case "getDataVector":
                        {
                            GetDataVector(payloadBytes, decoded, targetParameterName);
                            break;
                        }

                        case "getDataMatrix":
                        {
                            GetDataMatrix(payloadBytes, decoded, targetParameterName);
                            break;
                        }

                        case "getDataVectorUInt":
                        {
                            GetDataVectorUInt(argumentsStack, targetParameterValueType, payloadBytes, decoded, targetParameterName, actionStep);
                            break;
                        }

                        default:
                            // An unrecognised action stops decoding with an exception rather than
                            // skipping the step.
                            throw new InvalidOperationException("Unknown decode action: " + actionStep.Action);
                    }
                }

                if (currentStep is StepAssignSource assignSourceStep)
                {
                    // The source is looked up by name in decoded first and in the caller's
                    // parameters second, so a value read earlier in this chain shadows an input of
                    // the same name; a source found in neither stores null.
                    decoded[targetParameterName] = GetValue(decoded, parameters, assignSourceStep.SourceSlot);
                }

                if (currentStep is StepAssignValue assignValueStep)
                {
                    decoded[targetParameterName] = assignValueStep.Value;
                }

                // A blank NextStep ends the chain, and so does a name with no matching step,
                // because TryGetValue then yields null; the walk stops without an error in both
                // cases.
                if (string.IsNullOrWhiteSpace(currentStep.NextStep)
                    || !encodeSteps.TryGetValue(currentStep.NextStep, out currentStep))
                {
                    currentStep = null;
                }
            }

            // Outputs that no step wrote and no input supplied still appear, with a null value.
            return definition.Parameters.GetParameters("output").
                              ToDictionary(outputParameter => outputParameter.Name,
                                           outputParameter => GetValue(decoded, parameters, outputParameter.Name));
        }
    }

    /// <summary>
    /// Reads big-endian fields from a payload through two cursors: position is the byte where the
    /// current read starts, and bitPosition is the bit offset from that byte for packed fields.
    /// </summary>
    internal abstract class DecoderBase
    {
        private int position;
        /// <summary>
        /// bitPosition can grow past 7 across consecutive packed reads; it is folded into position
        /// only when it lands exactly on a byte boundary.
        /// </summary>
        private int bitPosition;

        private protected void GetDataInt(Stack<object> argumentsStack,
                                          List<byte> payloadBytes,
                                          Type valueType,
                                          Dictionary<string, object> decoded,
                                          string parameterName)
        {
            // The first argument is the field width in bits and must be a boxed int for this cast.
            int numberOfBits = (int)argumentsStack.Pop();
            uint rawData = GetUInt(payloadBytes, numberOfBits);

            if (valueType == typeof(int))
            {
                // rawData holds only numberOfBits bits, so shifting by the width minus one leaves
                // just the top bit, which is the sign.
                bool isNegative = (rawData >> (numberOfBits - 1)) == 1;
                int normalData = (int)rawData;

                // If this is a negative number and it isn't already 32 bits,
                // we expand the sign bits into the upper bits.
                if (isNegative && numberOfBits < 32)
                {
                    // For an 8-bit field 0xFE the mask is 0xFF, upperBitMask is all ones except
                    // the low 8 bits, and the XOR sets bits 8 to 31, giving -2; positive values
                    // and 32-bit fields are already right after the plain cast.
                    int mask = (1 << numberOfBits) - 1;
                    int upperBitMask = -1 ^ mask;
                    normalData = (int)(rawData ^ upperBitMask);
                }

                decoded[parameterName] = normalData;
            }
            else
            {
                // Any target type other than int receives the raw uint with no sign extension.
                decoded[parameterName] = rawData;
            }
        }

        private protected void GetDataUInt(Stack<object> argumentsStack,
                                           List<byte> payloadBytes,
                                           Type valueType,
                                           Dictionary<string, object> decoded,
                                           string parameterName)
        {
            int numberOfBits = (int)argumentsStack.Pop();
            uint decodedData = GetUInt(payloadBytes, numberOfBits);

            if (valueType == typeof(int))
            {
                // An int target gets the value cast without sign extension, so an 8-bit 0xFE stays
                // 254.
                decoded[parameterName] = (int)decodedData;
            }
            else
            {
                decoded[parameterName] = decodedData;
            }
        }

        private protected void GetDataCborBinary(ILogger logger,
                                       string operationName,
                                       List<byte> payloadBytes,
                                       Dictionary<string, object> decoded,
                                       string parameterName)
        {
            // The CBOR field takes every byte from the cursor to the end of the payload, so no
            // field can follow it.
            int numberOfBytes = payloadBytes.Count - position;
            byte[] parameterValue = GetBytes(payloadBytes, numberOfBytes);
            decoded[parameterName] = Cbor.CborSerializer.Deserialize(parameterValue);
            // The lambda defers building the hex dump until the logger evaluates it, and a null
            // logger skips logging entirely.
            logger?.Debug(() => operationName + ": CBOR binary: " + string.Join(" ", parameterValue.Select(x => x.ToString("X2"))));
        }

        private protected void GetDataBinary(Stack<object> argumentsStack,
                                   List<byte> payloadBytes,
                                   Dictionary<string, object> decoded,
                                   string parameterName)
        {
            // Without a length argument the field takes the rest of the payload; 10 bytes with the
            // cursor at 4 give 6 bytes.
            int numberOfBytes = argumentsStack.Count > 0 ? (int)argumentsStack.Pop() : payloadBytes.Count - position;
            byte[] parameterValue = GetBytes(payloadBytes, numberOfBytes);
            decoded[parameterName] = parameterValue;
        }

        private protected void GetDataBoolean(List<byte> payloadBytes,
                                    Dictionary<string, object> decoded,
                                    string parameterName)
        {
            // A boolean is one packed bit, so it moves bitPosition rather than the byte cursor;
            // any nonzero bit becomes true.
            bool checkMode = GetBoolean(payloadBytes);
            decoded[parameterName] = checkMode;
        }

        private protected void GetDataString(List<byte> payloadBytes,
                                   Dictionary<string, object> decoded,
                                   string parameterName)
        {
            // Only the final byte of the whole payload is checked, so the string must be the last
            // field; an empty payload throws on the from-end index before this test runs.
            if (payloadBytes[^1] != 0)
            {
                throw new InvalidOperationException("String data was not zero terminated. Data: '" + string.Join(",", payloadBytes) + "'");
            }

            // The count is the bytes from the cursor up to, but not including, the terminator.
            byte[] temp = GetBytes(payloadBytes, payloadBytes.Count - 1 - position);
            // For a 5-byte payload with the cursor at 1, 5 - 1 - 1 = 3 bytes are decoded as UTF-8;
            // the cursor stops on the terminator, which is never consumed.
            string variableString = System.Text.Encoding.UTF8.GetString(temp);

            decoded[parameterName] = variableString;
        }

        private protected void GetDataVector(List<byte> payloadBytes,
                                   Dictionary<string, object> decoded,
                                   string parameterName)
        {
            // Exactly the bytes of one CBOR item are consumed, so fields after the vector can
            // still be read.
            var cborValue = DeserializeCborAndUpdatePosition(payloadBytes);
            // The cast throws InvalidCastException if the item is not a CBOR array, and every
            // element must convert to int.
            var cborArray = (Dahomey.Cbor.ObjectModel.CborArray)cborValue;
            int[] parameterValue = cborArray.Select(v => v.Value<int>()).ToArray();
            decoded[parameterName] = parameterValue;
        }

        private protected void GetDataVectorUInt(Stack<object> argumentsStack,
                                       Type valueType,
                                       List<byte> payloadBytes,
                                       Dictionary<string, object> decoded,
                                       string parameterName,
                                       StepAction actionStep)
        {
            // The arguments are the element width in bits, then the element count; the count is
            // not stored in the payload, so the step has to supply it.
            int numberOfBits = (int)argumentsStack.Pop();
            int numberOfElements = (int)argumentsStack.Pop();

            if (valueType == typeof(int[]))
            {
                var values = new int[numberOfElements];
                for (var index = 0; index < numberOfElements; index++)
                {
                    // Each element goes through GetUInt, so elements are packed back to back:
                    // three 4-bit elements starting on a byte boundary advance position by 1 and
                    // leave bitPosition at 4.
                    uint rawData = GetUInt(payloadBytes, numberOfBits);
                    // Elements are cast to int without sign extension.
                    values[index] = (int)rawData;
                }

                decoded[parameterName] = values;
            }
            else
            {
                throw new InvalidOperationException($"The target type '{valueType}' is not supported for: '{actionStep.Action}'. Only VectorInt is supported.");
            }
        }

        private protected void GetDataMatrix(List<byte> payloadBytes,
                                   Dictionary<string, object> decoded,
                                   string parameterName)
        {
            var cborValue = DeserializeCborAndUpdatePosition(payloadBytes);
            var cborArray = (Dahomey.Cbor.ObjectModel.CborArray)cborValue;

            // Each row keeps its own length, so the result is a jagged array whose rows may differ
            // in size.
            var matrix = new int[cborArray.Count][];
            for (var i = 0; i < cborArray.Count; i++)
            {
                var innerCborArray = (Dahomey.Cbor.ObjectModel.CborArray)cborArray[i];
                var rowData = new int[innerCborArray.Count];
                for (var j = 0; j < rowData.Length; j++)
                {
                    rowData[j] = innerCborArray[j].Value<int>();
                }
                matrix[i] = rowData;
            }
            decoded[parameterName] = matrix;
        }

        /// <summary>
        /// Decoded values win over caller parameters with the same name; null comes back when
        /// neither holds the name, and also when the stored value is itself null.
        /// </summary>
        private protected static object GetValue(IDictionary<string, object> decoded,
                                       IReadOnlyDictionary<string, object> parameters,
                                       string outputParameterName)
        {
            if (decoded.TryGetValue(outputParameterName, out object value))
            {
                return value;
            }

            if (parameters.TryGetValue(outputParameterName, out value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Rewinds the byte cursor only; bitPosition keeps its current value.
        /// </summary>
        private protected void ResetPosition()
        {
            position = 0;
        }

        private Dahomey.Cbor.ObjectModel.CborValue DeserializeCborAndUpdatePosition(List<byte> payloadBytes)
        {
            // The span starts at the cursor so the deserializer sees only unread bytes; ToArray
            // copies the whole list on every call.
            ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(payloadBytes.ToArray(), position, payloadBytes.Count - position);
            (var cborValue, int numberOfBytesConsumed) = Cbor.CborSerializer.DeserializeCborValue(span);
            // Advancing by the count the deserializer reports leaves the cursor on the first byte
            // after the item.
            position += numberOfBytesConsumed;
            return cborValue;
        }

        private bool GetBoolean(List<byte> payloadBytes)
        {
            uint rawData = GetUIntFromBits(payloadBytes, 1);
            return Convert.ToBoolean(rawData, System.Globalization.CultureInfo.InvariantCulture);
        }

        protected uint GetUInt(List<byte> payloadBytes, int numberOfBits)
        {
            // With no pending bit offset, whole-byte widths use the big-endian byte readers; any
            // other width, or any read that starts mid-byte, takes the bit path, so a 4-bit read
            // followed by an 8-bit read sends the 8-bit read through GetUIntFromBits.
            uint data = bitPosition > 0 ? GetUIntFromBits(payloadBytes, numberOfBits) : numberOfBits switch
            {
                32 => GetUInt32(payloadBytes),
                24 => GetUInt24(payloadBytes),
                16 => GetUInt16(payloadBytes),
                8 => GetUInt8(payloadBytes),
                _ => GetUIntFromBits(payloadBytes, numberOfBits),
            };

            return data;
        }

        private uint GetUInt32(List<byte> payloadBytes)
        {
            // Operands are evaluated left to right, so the cursor steps through the four bytes in
            // order with the first one most significant: 12 34 56 78 gives 0x12345678.
            uint data = (uint)((payloadBytes[position++] << 24) |
                               (payloadBytes[position++] << 16) |
                               (payloadBytes[position++] << 8) |
                               payloadBytes[position++]);
            return data;
        }

        private uint GetUInt24(List<byte> payloadBytes)
        {
            // Same big-endian order over three bytes; the top byte of the result stays zero.
            uint data = (uint)((payloadBytes[position++] << 16) |
                               (payloadBytes[position++] << 8) |
                               payloadBytes[position++]);
            return data;
        }

        private uint GetUInt16(List<byte> payloadBytes)
        {
            uint data = (uint)((payloadBytes[position++] << 8) |
                               payloadBytes[position++]);
            return data;
        }

        private uint GetUInt8(List<byte> payloadBytes)
        {
            uint data = payloadBytes[position++];
            return data;
        }

        private uint GetUIntFromBits(List<byte> payloadBytes, int numberOfBits)
        {
            // This counts the bytes covering the bit offset plus the field, rounded up: with
            // bitPosition 3 and 7 bits, (7 + 3 + 7) / 8 = 2 bytes.
            int numberOfBytesToRead = ((numberOfBits + bitPosition + 8) - 1) / 8;
            // BitArray stores each byte least significant bit first, so reversing the bytes puts
            // the first stream bit, the top bit of the first byte, at the highest index.
            byte[] bitsArray = payloadBytes.Skip(position).Take(numberOfBytesToRead).Reverse().ToArray();
            var bitArray = new System.Collections.BitArray(bitsArray);

            // The wanted bits span from this index up to Length - 1 - bitPosition; in the example
            // Length 16 gives 16 - 7 - 3 = 6, so indices 6 to 12 hold stream bits 9 down to 3.
            int biggestIndex = bitArray.Length - numberOfBits - bitPosition;
            bitArray = ShiftRightAndTrim(bitArray, biggestIndex, numberOfBits);

            // The cursor moves only when the offset reaches a byte boundary, and then by every
            // byte spanned since position: in the example bitPosition becomes 10 and position
            // stays, and a following 6-bit read reaches 16, resets the offset and advances
            // position by 2.
            bitPosition += numberOfBits;
            if ((bitPosition % 8) == 0)
            {
                bitPosition = 0;
                position += numberOfBytesToRead;
            }

            uint result = 0;
            // Walking from the highest index puts the first stream bit in the most significant
            // place, so stream bits 1011001 produce 89.
            foreach (bool bit in bitArray.Cast<bool>().Reverse())
            {
                result <<= 1;
                result |= Convert.ToUInt32(bit);
            }

            return result;
        }

        /// <summary>
        /// Copies numberOfBits bits starting at index count into a new array, so index 0 becomes
        /// the field's least significant bit.
        /// </summary>
        private static System.Collections.BitArray ShiftRightAndTrim(System.Collections.BitArray source, int count, int numberOfBits)
        {
            var newBits = new bool[numberOfBits];
            for (int i = 0; i < numberOfBits; i++)
            {
                newBits[i] = source[i + count];
            }
            return new System.Collections.BitArray(newBits);
        }

        private byte[] GetBytes(List<byte> payloadBytes, int numberOfBytes)
        {
            var resultBytes = new byte[numberOfBytes];
            // List.CopyTo throws ArgumentException when fewer than numberOfBytes remain after the
            // cursor; bitPosition is not consulted, so byte fields are read from position as it
            // stands.
            payloadBytes.CopyTo(position, resultBytes, 0, numberOfBytes);
            position += numberOfBytes;
            return resultBytes;
        }
    }
}
