/*
 * Converts data-contract objects to and from XML strings with a DataContractSerializer that the
 * caller creates for type T and passes in.
 */
using System.Runtime.Serialization;
using System.Text;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;

internal static class MessageSerializationUtils
{
    public static DataContractSerializer CreateSerializer<T>() =>
        new DataContractSerializer(typeof(T));

    public static string SerializeToString<T>(DataContractSerializer serializer, T graph)
    {
        using var ms = new MemoryStream();
        serializer.WriteObject(ms, graph);
        // Rewinds the stream after writing, since ReadToEnd would otherwise start at the end and
        // return an empty string.
        ms.Position = 0;
        using var reader = new StreamReader(ms);
        return reader.ReadToEnd();
    }

    public static T? Deserialize<T>(DataContractSerializer serializer, string payload)
        where T : class
    {
        // An empty or whitespace payload gives null instead of a parse error.
        if (string.IsNullOrWhiteSpace(payload))
        {
            return null;
        }
        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(payload));
        return (T)serializer.ReadObject(stream)!;
    }
}
