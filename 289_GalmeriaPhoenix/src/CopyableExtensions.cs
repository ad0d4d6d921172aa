namespace Galmeria.Phoenix
{
    using System.Collections.Generic;
    using System.Linq;

    public static partial class CopyableExtensions
    {
        /// <param name="values">Collection of struct types to clone. (or null) </param>
        /// <returns>A new (shallow) copy of <paramref name="values"/></returns>
        public static T[] CopyValueTypeArray<T>(this T[] values) where T : struct
        {
            // Null input returns null. Clone copies the elements, which is a full copy only
            // because T is a struct.
            return values?.Clone() as T[];
        }

        /// <summary>
        /// Each inner row is cloned, so the copy shares no row with the source; null rows stay
        /// null.
        /// </summary>
        public static double[][] CopyArray(this double[][] values)
        {
            if (values == null)
            {
                return null;
            }

            var result = new double[values.Length][];
            for (var i = 0; i < values.Length; i++)
            {
                // A null row maps to null instead of throwing, so jagged arrays with gaps copy as
                // they are.
                result[i] = values[i]?.Clone() as double[];
            }

            return result;
        }

        /// <summary>
        /// Same per-row copy as the double overload; changing a row in the result never touches the
        /// source.
        /// </summary>
        public static int[][] CopyArray(this int[][] values)
        {
            if (values == null)
            {
                return null;
            }

            var result = new int[values.Length][];
            for (var i = 0; i < values.Length; i++)
            {
                result[i] = values[i]?.Clone() as int[];
            }

            return result;
        }

        /// <param name="value">Dictionary of <typeparamref name="TValue"/> to clone (or null)</param>
        /// <returns>A new copy of <paramref name="value"/></returns>
        public static Dictionary<string, TValue> CopyDictionary<TValue>(this Dictionary<string, TValue> value)
            where TValue : IDeepCopy
        {
            if (value == null)
            {
                return null;
            }

            // Keys are shared strings and values are deep-copied through IDeepCopy; a null value
            // stays null.
            return value.ToDictionary(e => e.Key, e => (TValue)e.Value?.Copy());
        }

        public static Dictionary<string, string[]> CopyDictionary(this Dictionary<string, string[]> value)
        {
            if (value == null)
            {
                return null;
            }

            // Each string array is cloned, but the strings themselves are shared, which is fine
            // because strings are immutable.
            return value.ToDictionary(e => e.Key, e => e.Value?.Clone() as string[]);
        }

        /// <param name="value">Dictionary of <typeparamref name="TKey"/> and <typeparamref name="TValue"/>
        /// to clone (or null)</param>
        /// <returns>A new copy of <paramref name="value"/></returns>
        public static Dictionary<TKey, TValue> CopyDictionary<TKey, TValue>(this Dictionary<TKey, TValue> value)
            where TKey : IDeepCopy where TValue : IDeepCopy
        {
            if (value == null)
            {
                return null;
            }

            // Keys are copied too, so the key type's equality must hold for copies, or
            // ToDictionary may see duplicates or lose lookups.
            return value.ToDictionary(e => (TKey)e.Key.Copy(), e => (TValue)e.Value?.Copy());
        }

        /// <param name="value">Sideable to clone. (or null)</param>
        /// <returns>A new (shallow) copy of <paramref name="value"/></returns>
        public static Sideable<string> CopySideable(this Sideable<string> value)
        {
            if (value == null)
            {
                return null;
            }

            // Left and Right are assigned as they are, so the copy is as shallow as its name says.
            return new Sideable<string>()
                {
                    Left = value.Left,
                    Right = value.Right
                };
        }

        /// <param name="value">Sideable to clone. (or null)</param>
        /// <returns>A new copy of <paramref name="value"/></returns>
        public static Sideable<T> CopySideable<T>(this Sideable<T> value) where T : IDeepCopy
        {
            if (value == null)
            {
                return null;
            }

            // Each side is copied independently, and a null side stays null.
            return new Sideable<T>()
                {
                    Left = (T)value.Left?.Copy(),
                    Right = (T)value.Right?.Copy()
                };
        }

        /// <param name="value">Sideable to clone. (or null)</param>
        /// <returns>A new (shallow) copy of <paramref name="value"/></returns>
        public static Sideable<T> CopySideableValueType<T>(this Sideable<T> value) where T : IDeepCopy
        {
            if (value == null)
            {
                return null;
            }

            // Despite the IDeepCopy constraint the sides are shared, not copied, so reference-type
            // T values stay aliased.
            return new Sideable<T>()
                {
                    Left = value.Left,
                    Right = value.Right
                };
        }


        /// <param name="values">Collection of <typeparamref name="T"/> to clone. (or null)</param>
        /// <returns>A new copy of <paramref name="values"/></returns>
        public static Sideable<T>[] CopySideableArray<T>(this Sideable<T>[] values) where T : IDeepCopy
        {
            if (values == null)
            {
                return null;
            }

            // Each element is deep-copied through CopySideable, which returns null for a null
            // element.
            var result = new Sideable<T>[values.Length];
            for (var i = 0; i < result.Length; i++)
            {
                result[i] = values[i].CopySideable();
            }

            return result;
        }

        /// <param name="value">Sideable to clone. (or null)</param>
        /// <returns>A new copy of <paramref name="value"/></returns>
        public static Sideable<T[]> CopySideableArray<T>(this Sideable<T[]> value) where T : IDeepCopy
        {
            if (value == null)
            {
                return null;
            }

            // Both sides go through the CopyArray overloads for T[], which are called here but
            // defined elsewhere.
            return new Sideable<T[]>
            {
                Left = CopyArray(value.Left),
                Right = CopyArray(value.Right)
            };
        }
    }
}
