/*
 * Formats a sequence for debug output, for example {1, 2} becomes "[ 1,2 ]".
 */
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal static class DebugUtilities
    {
        public static string ToDebugString<T>(this IEnumerable<T> collection)
        {
            // Arrays are used as they are; any other sequence is enumerated once into an array.
            var array = collection as T[] ?? collection.ToArray();
            string joined = string.Join(",", array);
            return "[ " + joined + " ]";
        }
    }
}
