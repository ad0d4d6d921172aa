/*
 * Wraps one Newtonsoft JsonSerializer that uses automatic type names, so type hints in the JSON
 * are resolved through the custom binder. The read loop calls the StreamReader overload once for
 * each framed message.
 */
using System.IO;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.Serialization;
using Newtonsoft.Json;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Serialization
{
    public class NewtonsoftJsonSerializer
    {
        private readonly JsonSerializerSettings settings;
        private readonly JsonSerializer serializer;

        public NewtonsoftJsonSerializer()
        {
            settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new NoahProxySerializationBinder(),
            };
            serializer = JsonSerializer.Create(settings);
        }

        public T DeserializeFromStream<T>(StreamReader streamReader)
        {
            using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
            {
                // With CloseInput false, disposing the JsonTextReader leaves the shared
                // StreamReader and its memory stream open for the next message.
                jsonReader.CloseInput = false;
                return serializer.Deserialize<T>(jsonReader);
            }
        }

        public T DeserializeFromStream<T>(JsonTextReader reader)
        {
            return serializer.Deserialize<T>(reader);
        }

        public void SerializeToStream<T>(T instance, JsonTextWriter writer)
        {
            serializer.Serialize(writer, instance);
        }
    }
}
