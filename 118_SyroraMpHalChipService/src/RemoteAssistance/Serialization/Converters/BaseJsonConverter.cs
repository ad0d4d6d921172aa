using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    /// <summary>
    /// Custom JsonConverter. Adds `$type` property with the type name of the class that we serialized. When deserializing, the type name is decrypted if possible;
    /// otherwise it is resolved directly, falling back to a type with the same short name in any loaded assembly whose name contains `ChipService`.
    /// Light weigth alternative to <see cref="System.Runtime.Serialization.Json.DataContractJsonSerializer"/>.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BaseJsonConverter<T> : JsonConverter<T>
    {
        /// <summary>
        /// Will fast forward from the end of the source to target.
        /// </summary>
        /// <param name="source">Reader to read skip through.</param>
        /// <param name="target">Will be added to the tail of the `source.</param>
        protected void FastForwardReader(ref Utf8JsonReader source, ref Utf8JsonReader target)
        {
            do { } while (target.BytesConsumed < source.BytesConsumed && target.Read());
        }

        /// <summary>
        /// Will add our own converter, that in the end will call this converter. Causes an infinite loop.
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        protected JsonSerializerOptions PreventConverterCallingItSelf(JsonSerializerOptions options)
        {
            var converter = (options.Converters.SingleOrDefault(c => c.GetType() == this.GetType()));

            if (converter != null)
            {
                var derrivedOptions = new JsonSerializerOptions(options);
                derrivedOptions.Converters.Remove(converter);
                return derrivedOptions;
            }

            return options;
        }

        /// <summary>
        /// Will seek forward until `$type` property is found. Will then bind type DTO or CTO model.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>Returns immutable instance.</returns>
        protected List<Type> ExtractTypeInformationInsideJsonObject(ref Utf8JsonReader reader)
        {
            var parentReader = reader;
            var types = new List<Type>();
            Validate(ref parentReader);
            var rootType = ReadType(ref parentReader);
            if (rootType != null && !typeof(T).IsAssignableFrom(rootType))
            {
                throw new JsonException($"Type {rootType.FullName} is not assignable to {typeof(T).FullName}.");
            }
            types.Add(rootType);

            if (parentReader.Read() == false)
            {
                throw new JsonException("Unable to read type value.");
            }

            if (parentReader.Read() && parentReader.TokenType == JsonTokenType.StartObject)
            {
                parentReader.Read();
                var type = ReadType(ref parentReader);
                if (type != null)
                {
                    types.Add(type);
                }
            }

            return types;
        }

        private void Validate(ref Utf8JsonReader reader)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException($"Expected {JsonTokenType.StartObject}. Actual: {reader.TokenType}.");
            }

            if (!reader.Read() || reader.GetString() != "$type")
            {
                throw new JsonException("Expected $type declaration.");
            }
        }

        private Type ReadType(ref Utf8JsonReader reader)
        {
            if (reader.TokenType == JsonTokenType.PropertyName && reader.GetString() == "$type" && reader.Read())
            {
                var typeName = reader.GetString();
                if (Crypto.TryDecrypt(typeName, out string decrypted))
                {
                    return Type.GetType(decrypted);
                }
                else
                {
                    //fallback to old serialize/deserialize with binder for compatibility
                    var type = Type.GetType(typeName);
                    if (type == null)
                    {
                        var models = AppDomain.CurrentDomain
                            .GetAssemblies()
                            .Where(assembly => assembly.GetName().Name.Contains("ChipService"))
                            .Select(x => x.GetTypes());

                        var partName = typeName.Split(',')[0].Split('.').Last();
                        foreach (var nameSpace in models)
                        {
                            var modelType = nameSpace.FirstOrDefault(x => x.Name == partName);
                            if (modelType != null)
                            {
                                return modelType;
                            }
                        }

                        throw new JsonException($"Unable to resolve {reader.GetString()}.");
                    }

                    return type;
                }
            }

            return null;
        }
    }
}
