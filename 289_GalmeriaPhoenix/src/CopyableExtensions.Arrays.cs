using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix
{
    public static partial class CopyableExtensions
    {
        /// <param name="values">Collection of <typeparamref name="T"/> to clone. (or null)</param>
        /// <returns>A new copy of <paramref name="values"/>; each element is deep-copied, null elements stay null.</returns>
        public static T[] CopyArray<T>(this T[] values) where T : IDeepCopy
        {
            if (values == null)
            {
                return null;
            }

            var result = new T[values.Length];
            for (var i = 0; i < values.Length; i++)
            {
                result[i] = values[i] == null ? default : (T)values[i].Copy();
            }

            return result;
        }

        /// <returns>A new copy of <paramref name="values"/> (or null).</returns>
        public static double[] Copy(this double[] values)
        {
            return (double[])values?.Clone();
        }

        /// <returns>A new copy of <paramref name="values"/> with each row copied (or null).</returns>
        public static double[][] Copy(this double[][] values)
        {
            return values.CopyArray();
        }

        /// <summary>
        /// True for a null or empty sequence.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> values)
        {
            return values == null || !values.Any();
        }

        /// <summary>
        /// Calls <paramref name="action"/> for each element in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> values, Action<T> action)
        {
            foreach (var value in values)
            {
                action(value);
            }
        }

        /// <summary>
        /// Calls <paramref name="action"/> with the row and column index of every cell.
        /// </summary>
        public static void ForEach<T>(this T[][] values, Action<int, int> action)
        {
            for (var row = 0; row < values.Length; row++)
            {
                for (var column = 0; column < values[row].Length; column++)
                {
                    action(row, column);
                }
            }
        }
    }
}
