using System;
using MessagePack;

namespace Syrora.MpConfig.Core
{
    /// <summary>
    /// Centralised formatting for converting to and from serialized messagepack and base 64 encoded string.
    /// </summary>
    public static class MessagePackFormatter
    {
        /// <summary>
        /// MessagePack serializes and then converts to Base64 encoded string.
        /// </summary>
        /// <typeparam name="T">The type of the data that we serialize</typeparam>
        /// <param name="data">The data that we serialize</param>
        /// <returns>The Base 64 encoded string that represents that messageback serialized data</returns>
        public static string SerializeAndBase64Encode<T>(T data)
        {
            // The result is Base64 of the MessagePack bytes. DeserializeFromBase64 reverses it
            // with the same T.
            byte[] serialized = MessagePackSerializer.Serialize<T>(data);
            string encoded = Convert.ToBase64String(serialized);
            return encoded;
        }

        /// <summary>
        /// MessagePack deserializes from Base64 encoded string.
        /// </summary>
        /// <typeparam name="T">The type of the data that MessagePack deserializes to</typeparam>
        /// <param name="encodedData">The encoded string that we deserialize</param>
        /// <returns>The deserialized object of type T</returns>
        public static T DeserializeFromBase64<T>(string encodedData)
        {
            // Throws FormatException if the input is not valid Base64.
            byte[] decoded = Convert.FromBase64String(encodedData);
            var serialized = MessagePackSerializer.Deserialize<T>(decoded);
            return serialized;
        }
    }
}
