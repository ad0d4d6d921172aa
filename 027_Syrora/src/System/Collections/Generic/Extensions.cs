using System.Collections.Generic;
using System.Linq;

namespace System.Collections.Generic
{
    public static partial class Extensions
    {
        /// <summary>
        /// Returns true if the IEnumerable doesn't contain any elements
        /// </summary>
        /// <param name="target">The target IEnumerable</param>
        public static bool None<T>(this IEnumerable<T> target) => !target.Any();
    }
}
