/*
 * Converts values declared as object to and from JSON so that their runtime type survives the
 * round trip. Write tags most values: primitives other than double and float become
 * "$type:<type>:<value>" strings, string-keyed dictionaries become tagged CBOR or JSON strings,
 * and other objects become {"$type", "$value"} objects. Read reverses each form. It parses tagged
 * strings, matches "$type" objects by short type name against a fixed list, and hands anything
 * else to JsonSerializer. The array, matrix and value helpers at the end serve the "$value" arrays
 * of those objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters;
using Syrora.MpHal.MetaxRuntimeModel.Cbor;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class ObjectJsonConverter : BaseJsonConverter<object>
    {
        /// <summary>
        /// Marker type names that Write puts in tagged dictionary strings and Read matches, since
        /// neither resolves through Type.GetType.
        /// </summary>
        private const string SyroraCborSerializedType = "Syrora-CborSerializedString";
        private const string DictionaryStringObject = "DictionaryStringObject";

        public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                string? value = reader.GetString();
                // A string starting with "$type" is taken as "$type:<type name>:<data>". Any other
                // string, or a tag no branch matches, comes back unchanged.
                if (!string.IsNullOrEmpty(value) && value.StartsWith("$type", StringComparison.InvariantCulture))
                {
                    var typeInformation = DetermineType(value);
                    if (typeInformation.type == typeof(int))
                    {
                        // The typographic minus sign is swapped for an ASCII hyphen, so
                        // "$type:System.Int32:−3" parses as -3.
                        return int.Parse(typeInformation.data.Replace('−', '-'), CultureInfo.InvariantCulture);
                    }
                    else if (typeInformation.type == typeof(uint))
                    {
                        return Convert.ToUInt32(typeInformation.data);
                    }
                    else if (typeInformation.type == typeof(bool))
                    {
                        return Convert.ToBoolean(typeInformation.data);
                    }
                    else if (typeInformation.type != null && typeInformation.type.IsPrimitive && typeof(IConvertible).IsAssignableFrom(typeInformation.type))
                    {
                        // Covers the other primitives Write tags, e.g. "$type:System.Int64:7"
                        // gives 7L.
                        return Convert.ChangeType(typeInformation.data, typeInformation.type, CultureInfo.InvariantCulture);
                    }
                    else if (typeInformation.type == typeof(Version))
                    {
                        return new Version(typeInformation.data);
                    }
                    else if (typeInformation.type == typeof(DateTime))
                    {
                        // The data still holds DateTime's quoted JSON form as written by Write, so
                        // it goes back through JsonSerializer.
                        return JsonSerializer.Deserialize<DateTime>(typeInformation.data);
                    }
                    else if (typeInformation.type == null && typeInformation.typeAsString == SyroraCborSerializedType)
                    {
                        // Base64 CBOR written when CborSerializer.TrySerialize succeeded, returned
                        // as IReadOnlyDictionary.
                        var cborData = Convert.FromBase64String(typeInformation.data);
                        return (IReadOnlyDictionary<string, object>)CborSerializer.Deserialize(cborData);
                    }
                    else if (typeInformation.type == null && typeInformation.typeAsString == DictionaryStringObject)
                    {
                        return JsonSerializer.Deserialize<Dictionary<string, object>>(typeInformation.data, options);
                    }
                }
                return value;
            }
            else if (reader.TokenType == JsonTokenType.Number)
            {
                // Bare JSON numbers come back as double. Write emits only double and float this
                // way, so a float returns as a double.
                if (reader.TryGetDouble(out double asFloat))
                {
                    return asFloat;
                }
                else
                {
                    reader.GetInt32();
                }
            }

            // Utf8JsonReader is a struct, so copy can look ahead while reader stays on
            // StartObject. On return the real reader must rest on the value's last token, and each
            // branch below arranges that.
            var copy = reader;
            if (copy.TokenType == JsonTokenType.StartObject)
            {
                if (!copy.Read())
                {
                    throw new JsonException("Invalid json, unable to read.");
                }

                if (copy.TokenType == JsonTokenType.EndObject)
                {
                    // Empty object: one step moves the real reader onto its EndObject.
                    reader.Read();
                    return new object();
                }
                else if (copy.TokenType == JsonTokenType.PropertyName && copy.GetString() != "$type")
                {
                    // An object whose first property is not "$type" is read whole, with options
                    // from PreventConverterCallingItSelf.
                    return JsonSerializer.Deserialize<object>(ref reader, PreventConverterCallingItSelf(options));
                }

                // The steps land on the "$type" value, then the next property name, then its
                // value. This expects a layout like {"$type":"System.Int32[]","$value":[1,2]}.
                copy.Read();
                string? type = copy.GetString();
                if (string.IsNullOrEmpty(type))
                {
                    throw new JsonException("Missing type property.");
                }

                copy.Read();
                copy.Read();
                var callRead = true;
                try
                {
                    // Matches on the short CLR name when the type resolves, otherwise on the part
                    // before the first comma, e.g. "Galmeria.Phoenix.IntProperty, Asm" gives
                    // "Galmeria.Phoenix.IntProperty".
                    switch (Type.GetType(type)?.Name ?? type?.Split(',')[0])
                    {
                        case "Int32":
                            return copy.GetInt32();
                        case "UInt32":
                            return copy.GetUInt32();
                        case "Double":
                            return copy.GetDouble();
                        case "Int32[]":
                            // Array cases start with copy on StartArray. The helpers read through
                            // to the matching EndArray, and finally then steps onto EndObject.
                            return ArrayReader<int>(ref copy);
                        case "String[]":
                            return ArrayReader<string>(ref copy);
                        case "UInt32[]":
                            return ArrayReader<uint>(ref copy);
                        case "Double[]":
                            return ArrayReader<double>(ref copy);
                        case "Int32[][]":
                            return MatrixReader<int>(ref copy);
                        case "UInt32[][]":
                            return MatrixReader<uint>(ref copy);
                        case "Double[][]":
                            return MatrixReader<double>(ref copy);
                        case "Object[]":
                            return JsonSerializer.Deserialize<object[]>(ref copy, options);
                        case "Galmeria.Phoenix.VersionProperty":
                            // Wrapper cases read the whole object from the real reader, still on
                            // StartObject, so it ends on EndObject by itself. callRead set to
                            // false skips the finally step.
                            callRead = false;
                            // Version values inside are strings like "$type:System.Version:1.2",
                            // which needs the VersionJsonConverter in these options.
                            return JsonSerializer.Deserialize<VersionProperty>(ref reader, versionJsonConverterOptions)?.Value;
                        case "Galmeria.Phoenix.IntProperty":
                            callRead = false;
                            return JsonSerializer.Deserialize<IntProperty>(ref reader)?.Value;
                        case "Galmeria.Phoenix.UIntProperty":
                            callRead = false;
                            return JsonSerializer.Deserialize<UIntProperty>(ref reader)?.Value;
                        case "Galmeria.Phoenix.StringProperty":
                            callRead = false;
                            return JsonSerializer.Deserialize<StringProperty>(ref reader)?.Value;
                        case "Galmeria.Phoenix.VectorIntProperty":
                            callRead = false;
                            return JsonSerializer.Deserialize<VectorIntProperty>(ref reader)?.Value;
                        case "Galmeria.Phoenix.DateTimeProperty":
                            callRead = false;
                            return JsonSerializer.Deserialize<DateTimeProperty>(ref reader)?.Value;
                        case "Galmeria.Phoenix.BooleanProperty":
                            callRead = false;
                            return JsonSerializer.Deserialize<BooleanProperty>(ref reader)?.Value;
                        case "Galmeria.Phoenix.SpectrumProperty":
                            callRead = false;
                            var s = JsonSerializer.Deserialize<SpectrumProperty>(ref reader);
                            // Returns a two-row double matrix: frequencies first, then values.
                            return new[] { s?.Value.Frequencies, s?.Value.Values };
                        case "Galmeria.Phoenix.DoubleProperty":
                            callRead = false;
                            return JsonSerializer.Deserialize<DoubleProperty>(ref reader)?.Value;
                        case "Galmeria.Phoenix.VectorDoubleProperty":
                            callRead = false;
                            return JsonSerializer.Deserialize<VectorDoubleProperty>(ref reader)?.Value;
                        case "Galmeria.Phoenix.MatrixDoubleProperty":
                            callRead = false;
                            return JsonSerializer.Deserialize<MatrixDoubleProperty>(ref reader)?.Value;
                        case "Galmeria.Phoenix.VectorStringProperty":
                            callRead = false;
                            return JsonSerializer.Deserialize<VectorStringProperty>(ref reader)?.Value;
                        case "Galmeria.Phoenix.MatrixIntProperty":
                            callRead = false;
                            return JsonSerializer.Deserialize<MatrixIntProperty>(ref reader)?.Value;
                        default:
                            // An unlisted type name yields the value token as a string.
                            return copy.GetString();
                    }
                }
                finally
                {
                    if (callRead)
                    {
                        // Runs after each return as well. Copy steps past the value onto
                        // EndObject, then both readers go to FastForwardReader, because the real
                        // reader has not moved yet.
                        copy.Read();
                        FastForwardReader(ref copy, ref reader);
                    }
                }
            }

            // Arrays, booleans and other non-object tokens go to default deserialization with
            // options from PreventConverterCallingItSelf.
            return JsonSerializer.Deserialize<object>(ref reader, PreventConverterCallingItSelf(options));
        }

        /// <summary>
        /// Used only for the version wrapper case in Read.
        /// </summary>
        private readonly JsonSerializerOptions versionJsonConverterOptions = new JsonSerializerOptions
        {
            Converters = { new VersionJsonConverter() }
        };

        /// <summary>
        /// Splits at the first colon after the prefix: "$type:System.Int32:5" gives (typeof(int),
        /// "System.Int32", "5"). Data may itself contain colons, as JSON does. The type is null for
        /// names that do not resolve, such as the two markers.
        /// </summary>
        private (Type? type, string typeAsString, string data) DetermineType(string typeValue)
        {
            typeValue = typeValue["$type:".Length..];
            var indexOfSeperator = typeValue.IndexOf(':');
            var typename = typeValue.Substring(0, indexOfSeperator);
            return (Type.GetType(typename), typename, typeValue.Substring(indexOfSeperator + 1));
        }

        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            // The first converter in options that accepts the runtime type wins, and the value is
            // written with options holding only that converter.
            var specialConverter = options.Converters.FirstOrDefault(c => c.CanConvert(value.GetType()));
            if (specialConverter is not null)
            {
                JsonSerializer.Serialize(writer, Convert.ChangeType(value, value.GetType(), CultureInfo.InvariantCulture), new JsonSerializerOptions
                {
                    Converters = { specialConverter }
                });
            }
            else if (value.GetType() == typeof(Dictionary<string, object>))
            {
                byte[] serialized;
                // Example: a dictionary CBOR can encode becomes
                // "$type:Syrora-CborSerializedString:<base64>". Otherwise it becomes
                // "$type:DictionaryStringObject:<json>". Read matches both forms.
                if (CborSerializer.TrySerialize(value as IReadOnlyDictionary<string, object>, out serialized))
                {
                    string cborData = Convert.ToBase64String(serialized);
                    writer?.WriteStringValue($"$type:{SyroraCborSerializedType}:{cborData}");
                }
                else
                {
                    writer?.WriteStringValue($"$type:{DictionaryStringObject}:{JsonSerializer.Serialize((Dictionary<string, object>)value, options)}");
                }
            }
            else if (value.GetType().IsPrimitive)
            {
                if (value.GetType() == typeof(double))
                {
                    writer!.WriteNumberValue((double)value);
                }
                else if (value.GetType() == typeof(float))
                {
                    writer!.WriteNumberValue((float)value);
                }
                else
                {
                    // Int 5 becomes "$type:System.Int32:5", formatted invariantly so that Read's
                    // invariant parsing accepts it.
                    writer!.WriteStringValue(FormattableString.Invariant($"$type:{value.GetType()}:{value}"));
                }
            }
            else if (value.GetType() == typeof(string))
            {
                writer!.WriteStringValue(value.ToString());
            }
            else if (value.GetType() == typeof(DateTime))
            {
                // The embedded JSON keeps its quotes, which Read passes back to JsonSerializer.
                writer.WriteStringValue($"$type:{value.GetType()}:{JsonSerializer.Serialize((DateTime)value)}");
            }
            else
            {
                // FullName feeds Read's switch. "System.Int32[]" resolves to the Name "Int32[]",
                // which is the case matched there.
                writer!.WriteStartObject();
                writer.WriteString("$type", value.GetType().FullName);
                if (value.GetType().IsEnum || value.GetType().IsArray || value is IEnumerable)
                {
                    writer.WriteStartArray("$value");
                    foreach (var item in value as IEnumerable ?? new List<object>())
                    {
                        // Each element is written with its runtime type and the same options, and
                        // null elements are written as object.
                        JsonSerializer.Serialize(writer, item, item?.GetType() ?? typeof(object), options);
                    }

                    writer.WriteEndArray();
                }
                else
                {
                    // Other types keep only their ToString text, and Read's default case returns
                    // that string, not the original type.
                    writer.WriteString("$value", value.ToString());
                }
                writer.WriteEndObject();
            }
        }

        private T[][] MatrixReader<T>(ref Utf8JsonReader reader)
        {
            reader.Read();
            return ReadMatrixAs<T>(ref reader);
        }

        private T[] ArrayReader<T>(ref Utf8JsonReader reader)
        {
            reader.Read();
            return ReadArrayAs<T>(ref reader);
        }

        /// <summary>
        /// Starts on the first row token and stops on the outer EndArray. A row is either a nested
        /// "$type" object, read through Read, or a plain array. [[1,2],[3]] yields two rows, and
        /// continue still runs the loop condition.
        /// </summary>
        private T[][] ReadMatrixAs<T>(ref Utf8JsonReader reader)
        {
            var matrix = new List<T[]>();
            if (reader.TokenType == JsonTokenType.EndArray)
            {
                return matrix.ToArray();
            }
            do
            {
                if (reader.TokenType == JsonTokenType.StartObject)
                {
                    matrix.Add((T[])Read(ref reader, null, null));
                    continue;
                }
                matrix.Add(ArrayReader<T>(ref reader));
            } while (reader.Read() && reader.TokenType != JsonTokenType.EndArray);
            return matrix.ToArray();
        }

        /// <summary>
        /// Starts on the first element and stops on EndArray. An immediately closed array gives
        /// zero elements.
        /// </summary>
        private T[] ReadArrayAs<T>(ref Utf8JsonReader reader)
        {
            if (reader.TokenType == JsonTokenType.EndArray)
            {
                return Enumerable.Empty<T>().ToArray();
            }
            var list = new List<T>();
            do
            {
                list.Add(ReadValueAs<T>(ref reader));
            } while (reader.Read() && reader.TokenType != JsonTokenType.EndArray);
            return list.ToArray();
        }

        /// <summary>
        /// Strings pass whole for string arrays. Other types take the text after the last colon, so
        /// "$type:System.UInt32:7" gives 7u. Bare numbers are read directly as double, int or uint,
        /// and any other element type throws NotSupportedException.
        /// </summary>
        private T ReadValueAs<T>(ref Utf8JsonReader reader)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)reader.GetString()!;
                }
                var value = reader.GetString()?.Split(':').Last();
                return (T)Convert.ChangeType(value?.Replace('−', '-'), typeof(T), CultureInfo.InvariantCulture);
            }
            if (typeof(T) == typeof(double))
            {
                return (T)(object)reader.GetDouble();
            }
            else if (typeof(T) == typeof(int))
            {
                return (T)(object)reader.GetInt32();
            }
            else if (typeof(T) == typeof(uint))
            {
                return (T)(object)reader.GetUInt32();
            }
            else
            {
                throw new NotSupportedException($"Type: {typeof(T)} not supported.");
            }
        }
    }
}
