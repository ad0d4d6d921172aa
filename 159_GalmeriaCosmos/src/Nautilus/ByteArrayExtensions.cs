using System;
using System.Linq;

namespace Galmeria.Cosmos.Nautilus
{
    /// <summary>
    /// Text form of byte arrays in trace output.
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Each byte in the given format, joined with the separator; "null" for a null array.
        /// </summary>
        public static string Convert(this byte[] data, string format, string separator)
        {
            return data == null ? "null" : string.Join(separator, data.Select(b => b.ToString(format)));
        }
    }
}
