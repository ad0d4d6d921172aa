// Stand-in for Dahomey.Cbor (not served): entry points and reader/writer, handing the encoding to System.Formats.Cbor.
using System.Buffers;
using Dahomey.Cbor.ObjectModel;
using Dahomey.Cbor.Serialization;
using Dahomey.Cbor.Serialization.Converters;

namespace Dahomey.Cbor
{
    public static class Cbor
    {
        /// <summary>
        /// This stub ignores options and accepts only CborValue trees (see AsCborValue), unlike
        /// Dahomey.Cbor, which serializes ordinary .NET objects through its converters and honours
        /// the options.
        /// </summary>
        public static Task SerializeAsync<T>(T input, Stream stream, CborOptions options = null)
        {
            byte[] data = CborValueCodec.Encode(AsCborValue(input));
            return stream.WriteAsync(data, 0, data.Length);
        }

        public static void Serialize<T>(T input, ref IBufferWriter<byte> buffer, CborOptions options = null)
        {
            buffer.Write(CborValueCodec.Encode(AsCborValue(input)));
        }

        public static async ValueTask<T> DeserializeAsync<T>(Stream stream, CborOptions options = null)
        {
            using var memory = new MemoryStream();
            await stream.CopyToAsync(memory).ConfigureAwait(false);
            return Deserialize<T>(memory.ToArray(), options);
        }

        public static T Deserialize<T>(ReadOnlySpan<byte> buffer, CborOptions options = null)
        {
            var reader = new CborReader(buffer);
            // This stub reads a CborValue here and then only casts it, so T must be CborValue or
            // the subtype that matches the data. Dahomey.Cbor instead maps the bytes onto T
            // through the converter it finds for T.
            CborValue value = (options ?? CborOptions.Default).Registry.ConverterRegistry.Lookup<CborValue>().Read(ref reader);
            if (value is T typed)
            {
                return typed;
            }

            throw new CborException($"Expected {typeof(T).Name} but read a CBOR {value.Type}");
        }

        private static CborValue AsCborValue<T>(T input)
        {
            if (input == null || input is CborValue)
            {
                return input as CborValue;
            }

            // Any other input type throws here. Dahomey.Cbor would serialize that type's fields
            // and properties.
            throw new NotSupportedException($"Only CborValue object model types can be serialized, not {typeof(T)}");
        }
    }

    public class CborException : Exception
    {
        public CborException(string message) : base(message)
        {
        }
    }

    public class CborOptions
    {
        public static CborOptions Default { get; } = new CborOptions();

        public SerializationRegistry Registry { get; } = new SerializationRegistry();
    }

    /// <summary>Maps the object model to and from CBOR bytes through System.Formats.Cbor.</summary>
    internal static class CborValueCodec
    {
        internal static byte[] Encode(CborValue value)
        {
            var writer = new System.Formats.Cbor.CborWriter(System.Formats.Cbor.CborConformanceMode.Lax);
            Write(writer, value);
            return writer.Encode();
        }

        private static void Write(System.Formats.Cbor.CborWriter writer, CborValue value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNull();
                    break;
                case CborObject map:
                    writer.WriteStartMap(map.Count);
                    foreach (var pair in map)
                    {
                        Write(writer, pair.Key);
                        Write(writer, pair.Value);
                    }
                    writer.WriteEndMap();
                    break;
                case CborArray array:
                    writer.WriteStartArray(array.Count);
                    foreach (var item in array)
                    {
                        Write(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                case CborPrimitive primitive:
                    switch (primitive.Type)
                    {
                        case CborValueType.Integer:
                            writer.WriteUInt64((ulong)primitive.RawValue);
                            break;
                        case CborValueType.Negative:
                            writer.WriteInt64((long)primitive.RawValue);
                            break;
                        case CborValueType.Single:
                            writer.WriteSingle((float)primitive.RawValue);
                            break;
                        case CborValueType.Double:
                            writer.WriteDouble((double)primitive.RawValue);
                            break;
                        case CborValueType.Boolean:
                            writer.WriteBoolean((bool)primitive.RawValue);
                            break;
                        case CborValueType.TextString:
                            writer.WriteTextString((string)primitive.RawValue);
                            break;
                        case CborValueType.ByteString:
                            writer.WriteByteString(((ReadOnlyMemory<byte>)primitive.RawValue).Span);
                            break;
                        default:
                            writer.WriteNull();
                            break;
                    }
                    break;
            }
        }

        /// <summary>Reads one data item; <paramref name="consumed"/> tells how many bytes it took.</summary>
        internal static CborValue Decode(ReadOnlySpan<byte> data, out int consumed)
        {
            byte[] copy = data.ToArray();
            var reader = new System.Formats.Cbor.CborReader(copy, System.Formats.Cbor.CborConformanceMode.Lax, allowMultipleRootLevelValues: true);
            try
            {
                CborValue value = Read(reader);
                consumed = copy.Length - reader.BytesRemaining;
                return value;
            }
            catch (System.Formats.Cbor.CborContentException e)
            {
                throw new CborException(e.Message);
            }
            catch (InvalidOperationException e)
            {
                throw new CborException(e.Message);
            }
        }

        private static CborValue Read(System.Formats.Cbor.CborReader reader)
        {
            switch (reader.PeekState())
            {
                case System.Formats.Cbor.CborReaderState.UnsignedInteger:
                    return reader.ReadUInt64();
                case System.Formats.Cbor.CborReaderState.NegativeInteger:
                    return reader.ReadInt64();
                case System.Formats.Cbor.CborReaderState.HalfPrecisionFloat:
                    return (float)reader.ReadHalf();
                case System.Formats.Cbor.CborReaderState.SinglePrecisionFloat:
                    return reader.ReadSingle();
                case System.Formats.Cbor.CborReaderState.DoublePrecisionFloat:
                    return reader.ReadDouble();
                case System.Formats.Cbor.CborReaderState.Boolean:
                    return reader.ReadBoolean();
                case System.Formats.Cbor.CborReaderState.Null:
                    reader.SkipValue();
                    return CborPrimitive.Null;
                case System.Formats.Cbor.CborReaderState.TextString:
                case System.Formats.Cbor.CborReaderState.StartIndefiniteLengthTextString:
                    return reader.ReadTextString();
                case System.Formats.Cbor.CborReaderState.ByteString:
                case System.Formats.Cbor.CborReaderState.StartIndefiniteLengthByteString:
                    return new ReadOnlyMemory<byte>(reader.ReadByteString());
                case System.Formats.Cbor.CborReaderState.Tag:
                    reader.ReadTag();
                    return Read(reader);
                case System.Formats.Cbor.CborReaderState.StartArray:
                    {
                        reader.ReadStartArray();
                        var array = new CborArray();
                        while (reader.PeekState() != System.Formats.Cbor.CborReaderState.EndArray)
                        {
                            array.Add(Read(reader));
                        }
                        reader.ReadEndArray();
                        return array;
                    }
                case System.Formats.Cbor.CborReaderState.StartMap:
                    {
                        reader.ReadStartMap();
                        var map = new CborObject();
                        while (reader.PeekState() != System.Formats.Cbor.CborReaderState.EndMap)
                        {
                            CborValue key = Read(reader);
                            map.Add(key, Read(reader));
                        }
                        reader.ReadEndMap();
                        return map;
                    }
                default:
                    throw new CborException($"Unexpected CBOR item {reader.PeekState()}");
            }
        }
    }
}

namespace Dahomey.Cbor.Serialization
{
    public enum CborMajorType : byte
    {
        UnsignedInteger = 0,
        NegativeInteger = 1,
        ByteString = 2,
        TextString = 3,
        Array = 4,
        Map = 5,
        SemanticTag = 6,
        Primitive = 7,
    }

    public struct CborReaderBookmark
    {
        public int currentPos;
    }

    /// <summary>Position over a CBOR buffer; each converter Read moves it past one data item.</summary>
    public ref struct CborReader
    {
        private readonly ReadOnlySpan<byte> buffer;
        private int position;

        public CborReader(ReadOnlySpan<byte> buffer)
        {
            this.buffer = buffer;
            position = 0;
        }

        public CborReaderBookmark GetBookmark() => new CborReaderBookmark { currentPos = position };

        internal ObjectModel.CborValue ReadValue()
        {
            var value = CborValueCodec.Decode(buffer.Slice(position), out int consumed);
            position += consumed;
            return value;
        }
    }

    public class SerializationRegistry
    {
        public Converters.CborConverterRegistry ConverterRegistry { get; } = new Converters.CborConverterRegistry();
    }
}

namespace Dahomey.Cbor.Serialization.Converters
{
    public interface ICborConverter<T>
    {
        T Read(ref CborReader reader);
    }

    public class CborConverterRegistry
    {
        public ICborConverter<T> Lookup<T>()
        {
            if (typeof(T) == typeof(ObjectModel.CborValue))
            {
                return (ICborConverter<T>)(object)new CborValueConverter();
            }

            // Any type other than CborValue throws here. Dahomey.Cbor supplies converters for
            // primitives, collections and ordinary objects.
            throw new NotSupportedException($"No CBOR converter for {typeof(T)}");
        }
    }

    internal sealed class CborValueConverter : ICborConverter<ObjectModel.CborValue>
    {
        public ObjectModel.CborValue Read(ref CborReader reader) => reader.ReadValue();
    }
}
