using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Extension to the CLR Enum class.
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// Return all values of a specific enum.
        /// </summary>
        /// <typeparam name="T">The Enum type</typeparam>
        /// <returns>An IEnumerable containing all values of the specified enum.</returns>
        public static IEnumerable<T> Space<T>() where T : struct
        {
            // Enum.GetValues returns values ordered by their underlying value. Any struct that is
            // neither an enum nor bool yields an empty sequence.
            if (typeof(T).IsEnum)
            {
                foreach (T value in Enum.GetValues(typeof(T)))
                {
                    yield return value;
                }
            }
            else if (typeof(T) == typeof(bool))
            {
                // bool is treated as a two-value space, yielding false then true.
                yield return (T)(object)false;
                yield return (T)(object)true;
            }
        }
    }
}
