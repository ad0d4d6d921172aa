using Dahomey.Cbor;
using Dahomey.Cbor.ObjectModel;
using Dahomey.Cbor.Serialization;
using Dahomey.Cbor.Util;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

namespace Syrora.MpHal.MetaxRuntimeModel.Cbor
{
    /// <inheritdoc/>
    public class CborSerializer : ICborSerializer
    {
        /// <inheritdoc/>
        public async Task<string> SerializeToStringAsync(IReadOnlyDictionary<string, object> data)
        {
            // Each byte becomes two uppercase hex digits with no separator, so 0xA1 0x01 gives
            // "A101".
            var cborData = await SerializeAsync(data).ConfigureAwait(false);
            return BitConverter.ToString(cborData).Replace("-", "");
        }

        /// <inheritdoc/>
        public async Task<string> SerializeToStringAsync(object[] data)
        {
            var cborData = await SerializeAsync(data).ConfigureAwait(false);
            return BitConverter.ToString(cborData).Replace("-", "");
        }

        /// <inheritdoc/>
        public Task<byte[]> SerializeAsync(IReadOnlyDictionary<string, object> data)
        {
            // Keys are widened to object so the same ParseData path serves both string-keyed and
            // object-keyed maps.
            var parsedData = ParseData(data.ToDictionary(kvp => (object)kvp.Key, kvp => kvp.Value));
            return SerializeCborValueAsync(parsedData);
        }

        /// <summary>
        /// Serializes data to CBOR. 
        /// </summary>
        /// <param name="data">Data to be serialized</param>
        /// <returns>A CBOR binary serialization of the data</returns>
        /// <remarks>
        /// This method is synchronous, whereas <see cref="SerializeAsync(IReadOnlyDictionary{string, object})"/> is asynchronous.
        /// </remarks>
        public static byte[] Serialize(IReadOnlyDictionary<string, object> data)
        {
            var parsedData = ParseData(data.ToDictionary(kvp => (object)kvp.Key, kvp => kvp.Value));
            return SerializeCborValue(parsedData);
        }

        /// <summary>
        /// Attempts to serialize data to CBOR. 
        /// </summary>
        /// <param name="data">Data to be serialized</param>
        /// <param name="result"></param>
        /// <returns>true if data were successfully serialized, false otherwise</returns>
        public static bool TrySerialize(IReadOnlyDictionary<string, object> data, out byte[] result)
        {
            // Only InvalidOperationException is turned into false, which is what ParseValue throws
            // for an unsupported type; other exceptions still propagate.
            try
            {
                var parsedData = ParseData(data.ToDictionary(kvp => (object)kvp.Key, kvp => kvp.Value));
                result = SerializeCborValue(parsedData);
                return true;
            }
            catch (InvalidOperationException)
            {
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Serializes an array of data to CBOR. 
        /// </summary>
        /// <param name="data">Data to be serialized</param>
        /// <returns>A CBOR binary serialization of the data</returns>
        /// <remarks>
        /// This method is synchronous, whereas <see cref="M:SerializeAsync(IReadOnlyDictionary{string, object})"/> is asynchronous.
        /// </remarks>
        public static byte[] Serialize(object data)
        {
            var parsedData = ParseValue(data);
            return SerializeCborValue(parsedData);
        }

        /// <summary>
        /// Serializes CBOR data to an hexadecimal string. 
        /// </summary>
        /// <param name="data">Data to be serialized</param>
        /// <returns>An hexadecimal string containing the CBOR binary serialization of the data</returns>
        public static string SerializeToString(IReadOnlyDictionary<string, object> data)
        {
            var cborData = Serialize(data);
            return BitConverter.ToString(cborData).Replace("-", "");
        }

        /// <inheritdoc/>
        public Task<byte[]> SerializeAsync(object[] data)
        {
            var parsedData = ParseValue(data);
            return SerializeCborValueAsync(parsedData);
        }

        /// <summary>
        /// Keys go through ParseValue as well, so a numeric-looking string key such as "12" is
        /// written as an integer key, not text.
        /// </summary>
        private static Dahomey.Cbor.ObjectModel.CborObject ParseData(IReadOnlyDictionary<object, object> data)
        {
            var parsedData = new Dahomey.Cbor.ObjectModel.CborObject();
            foreach (var pair in data)
            {
                parsedData.Add(ParseValue(pair.Key), ParseValue(pair.Value));
            }
            return parsedData;
        }

        /// <summary>
        /// Match order matters: object-keyed dictionaries are tried before string-keyed ones, and
        /// an array of another element type (for example double[]) reaches the default case and
        /// throws.
        /// </summary>
        private static CborValue ParseValue(object value)
        {
            switch (value)
            {
                case null:
                    // A null value becomes a null CborValue rather than CBOR null; what the
                    // serializer writes for it is up to Dahomey.Cbor.
                    return null;
                case IReadOnlyDictionary<object, object> internalDictionary:
                    return ParseData(internalDictionary);
                case IReadOnlyDictionary<string, object> stringDictionary:
                    return ParseData(stringDictionary.ToDictionary(kvp => (object)kvp.Key, kvp => kvp.Value));
                case object[] objArray:
                    return new CborArray(objArray.Select(ParseValue));
                case int[] intArray:
                    {
                        var arr = new CborArray();
                        foreach (int i in intArray) { arr.Add(i); }
                        return arr;
                    }
                case uint uintValue:
                    return uintValue;
                case int intValue:
                    return intValue;
                case float floatValue:
                    return floatValue;
                case double doubleValue:
                    return doubleValue;
                case bool booleanValue:
                    return booleanValue;
                case string stringValue:
                    // Strings in the form h'...' become a CBOR byte string; this mirrors the h'..'
                    // text that ParseCborValue produces for byte strings.
                    if (stringValue.StartsWith("h'", StringComparison.InvariantCulture))
                    {
                        // Trim strips every leading and trailing 'h' and quote, so "h'0A'" gives
                        // "0A".
                        var bytes = HexStringToBytes(stringValue.Trim(new char[] { 'h', '\'' }));
                        var memory = new ReadOnlyMemory<byte>(bytes);
                        return memory;
                    }

                    // Any string that parses as a ushort (0 to 65535) is written as an integer, so
                    // "42" cannot round-trip as text; "70000" and "-1" stay strings.
                    if (ushort.TryParse(stringValue, out ushort ushortValue))
                    {
                        return ushortValue;
                    }

                    return stringValue;

                default:
                    throw new InvalidOperationException($"Cannot parse the type: {value.GetType()}");
            }
        }

        /// <summary>
        /// Deserialize CBOR data from an hexadecimal string or binary format into a <see cref="Dictionary{String, Object}"/>.
        /// </summary>
        /// <param name="hexString">An hexadecimal string containing the representation of some CBOR data</param>
        /// <returns>A dictionary containing the CBOR parsed data</returns>
        public Task<IReadOnlyDictionary<string, object>> DeserializeAsync(string hexString)
        {
            return DeserializeAsync(HexStringToBytes(hexString));
        }

        /// <inheritdoc/>
        public async Task<IReadOnlyDictionary<string, object>> DeserializeAsync(byte[] cborData)
        {
            using (var stream = new MemoryStream(cborData))
            {
                // The root type is read from the top three bits of the first byte before decoding,
                // so a map or an array can be decoded into the matching model type.
                var majorType = ParseMajorType(cborData);
                switch (majorType)
                {
                    case CborMajorType.Map:
                        {
                            // This continuation resumes on the captured context, unlike the
                            // serialize paths, which use ConfigureAwait(false).
                            var cborObject = await Dahomey.Cbor.Cbor.DeserializeAsync<CborObject>(stream).ConfigureAwait(true);
                            return ParseCborObject(cborObject);
                        }

                    case CborMajorType.Array:
                        {
                            var array = await Dahomey.Cbor.Cbor.DeserializeAsync<CborArray>(stream).ConfigureAwait(true);
                            // An array root is wrapped in a dictionary under the empty-string key,
                            // because the return type must be a dictionary.
                            return new Dictionary<string, object>() { { "", ParseCborValue(array) } };
                        }

                    default:
                        var cborAsHex = BitConverter.ToString(cborData).Replace("-", " ");
                        throw new NotSupportedException($"Only CBOR maps and arrays are supported as root. Parsed major type: [{majorType}]. Cbor data: [{cborAsHex}]");
                }
            }
        }

        /// <summary>
        /// Deserialize CBOR binary data into a <see cref="Dictionary{String, Object}"/>.
        /// </summary>
        /// <param name="cborData">CBOR binary data</param>
        /// <returns>A dictionary containing the CBOR parsed data</returns>
        /// <remarks>
        /// This method is synchronous, whereas <see cref="DeserializeAsync(byte[])"/> is asynchronous.
        /// </remarks>
        public static IReadOnlyDictionary<string, object> Deserialize(byte[] cborData)
        {
            var majorType = ParseMajorType(cborData);
            switch (majorType)
            {
                case CborMajorType.Map:
                    {
                        var cborObject = Dahomey.Cbor.Cbor.Deserialize<CborObject>(cborData);
                        return ParseCborObject(cborObject);
                    }

                case CborMajorType.Array:
                    {
                        var array = Dahomey.Cbor.Cbor.Deserialize<CborArray>(cborData);
                        return new Dictionary<string, object>() { { "", ParseCborValue(array) } };
                    }

                default:
                    var cborAsHex = BitConverter.ToString(cborData).Replace("-", " ");
                    throw new NotSupportedException($"Only CBOR maps and arrays are supported as root. Parsed major type: [{majorType}]. Cbor data: [{cborAsHex}]");
            }
        }

        private static Dictionary<string, object> ParseCborObject(CborObject cborObject)
        {
            // Non-text keys are turned into strings via ToString, so two different keys that
            // render the same text would collide and ToDictionary would throw.
            return cborObject.ToDictionary(c => c.Key.Type == CborValueType.TextString
                ? c.Key.Value<string>()
                : c.Key.ToString(), item => ParseCborValue(item.Value));
        }

        private static object ParseCborValue(CborValue cborValue)
        {
            switch (cborValue.Type)
            {
                case CborValueType.Map:
                    return ParseCborObject((CborObject)cborValue);

                case CborValueType.Array:
                    return ((CborArray)cborValue).Select(ParseCborValue).ToArray();

                case CborValueType.Integer:
                    // Unsigned integers are read as uint; values above uint.MaxValue depend on how
                    // Dahomey.Cbor handles the conversion.
                    return cborValue.Value<uint>();

                case CborValueType.Negative:
                    // Negative integers are read as int, so values below int.MinValue are outside
                    // this range.
                    return cborValue.Value<int>();

                case CborValueType.Single:
                    return cborValue.Value<float>();

                case CborValueType.Double:
                    return cborValue.Value<double>();

                case CborValueType.Boolean:
                    return cborValue.Value<bool>();

                case CborValueType.TextString:
                    return cborValue.Value<string>();

                case CborValueType.ByteString:
                    var bytes = cborValue.Value<ReadOnlyMemory<byte>>().ToArray();
                    // Byte strings come back as h'HEX' text, which ParseValue turns back into
                    // bytes on the next serialize.
                    return $"h'{BitConverter.ToString(bytes).Replace("-", "")}'";

                case CborValueType.Null:
                    return null;

                default:
                    throw new InvalidOperationException($"Cannot parse the CBOR type: {cborValue.Type}");
            }
        }

        /// <summary>
        /// Asynchronously serialize a <see cref="CborValue"/> into CBOR binary data.
        /// </summary>
        /// <param name="parsedData">CBOR value to be serialized</param>
        /// <returns>A Task returning a byte array containing the CBOR serialization of the data</returns>
        public static async Task<byte[]> SerializeCborValueAsync(CborValue parsedData)
        {
            using (var stream = new MemoryStream())
            {
                await Dahomey.Cbor.Cbor.SerializeAsync(parsedData, stream).ConfigureAwait(false);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Serialize a <see cref="CborValue"/> into CBOR binary data.
        /// </summary>
        /// <param name="cborValue">CBOR value to be serialized</param>
        /// <returns>A byte array containing the CBOR serialization of the data</returns>
        public static byte[] SerializeCborValue(CborValue cborValue)
        {
            using var writer = new ByteBufferWriter();
            IBufferWriter<byte> iWriter = writer;
            Dahomey.Cbor.Cbor.Serialize(cborValue, ref iWriter);
            return writer.WrittenSpan.ToArray();
        }

        /// <summary>
        /// Parses one CBOR value from the provided binary data.
        /// </summary>
        /// <param name="data">The CBOR encoded data</param>
        /// <returns>Returns a tuple of CborValue and the length of bytes of the CBOR data used to encode it</returns>
        public static (CborValue value, int length) DeserializeCborValue(ReadOnlySpan<byte> data)
        {
            // The first Read only advances the reader to find how many bytes the first value uses;
            // the value itself is then deserialized again from the full span.
            var reader = new CborReader(data);
            var cborValueConverter = CborOptions.Default.Registry.ConverterRegistry.Lookup<CborValue>();
            cborValueConverter.Read(ref reader);
            var position = reader.GetBookmark().currentPos;
            var result = Dahomey.Cbor.Cbor.Deserialize<CborValue>(data);
            return (result, position);
        }

        /// <summary>
        /// An odd-length string fails on the last Substring, and characters that are not hex digits
        /// make Convert.ToByte throw; "0aFF" gives 0x0A, 0xFF.
        /// </summary>
        private static byte[] HexStringToBytes(string hex) => Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();

        /// <summary>
        /// Converts a HIID object into a byte array with CBOR hex
        /// </summary>
        /// <param name="hexObject">The (hot) object</param>
        /// <returns>A byte array with CBOR hex</returns>
        public byte[] HiidObjectToBytes(object hexObject)
        {
            // Every h and quote wrapper is removed before hex decoding; the cast throws if the
            // object is not a string.
            var hex = ((string)hexObject).Replace("h'", "").Replace("'", "");
            return Enumerable.Range(0, hex.Length)
                                    .Where(x => x % 2 == 0)
                                    .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                                    .ToArray();
        }

        /// <summary>
        /// The CBOR major type is the high three bits of the initial byte, so 0xA1 gives 5, which
        /// is Map. Empty data throws IndexOutOfRangeException.
        /// </summary>
        private static CborMajorType ParseMajorType(byte[] data) => (CborMajorType)(byte)(data[0] >> 5);
    }
}
