/*
 * Maps each concrete property type to an equality function. Callers fetch one with GetComparer and
 * call it on two properties of that type. The lookup uses the exact Type as key, so an unlisted
 * type gets an ArgumentException rather than a default comparison. Double-valued types share one
 * DoubleComparer, and integer matrices use the private row-by-row Compare.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Factory for comparing different properties.
    /// </summary>
    public static class PropertyComparerFactory
    {
        /// <summary>
        /// A single instance is shared by the double, vector-double and matrix-double comparisons
        /// below.
        /// </summary>
        private static readonly DoubleComparer DoubleComparer = new DoubleComparer(3);

        /// <summary>
        /// Each lambda casts both arguments to its key type, so passing a property of any other
        /// type throws InvalidCastException.
        /// </summary>
        private static readonly Dictionary<Type, Func<PropertyBase, PropertyBase, bool>> ComparersDictionaries =
            new Dictionary<Type, Func<PropertyBase, PropertyBase, bool>>
            {
                { typeof(BooleanProperty), (p1, p2) => ((BooleanProperty)p1).Value == ((BooleanProperty)p2).Value },
                { typeof(DateTimeProperty), (p1, p2) => ((DateTimeProperty)p1).Value == ((DateTimeProperty)p2).Value },
                { typeof(DoubleProperty), (p1, p2) => DoubleComparer.Equals(((DoubleProperty)p1).Value, ((DoubleProperty)p2).Value) },
                { typeof(IntProperty), (p1, p2) => ((IntProperty)p1).Value == ((IntProperty)p2).Value },
                { typeof(MatrixDoubleProperty), (p1, p2) => DoubleComparer.Equals(((MatrixDoubleProperty)p1).Value, ((MatrixDoubleProperty)p2).Value) },
                { typeof(MatrixIntProperty), (p1, p2) => Compare(((MatrixIntProperty)p1).Value, ((MatrixIntProperty)p2).Value) },
                { typeof(SpectrumProperty), (p1, p2) => ((SpectrumProperty)p1).Value.Equals(((SpectrumProperty)p2).Value) },
                { typeof(StringProperty), (p1, p2) => string.Equals(((StringProperty)p1).Value, ((StringProperty)p2).Value) },
                { typeof(UIntProperty), (p1, p2) => ((UIntProperty)p1).Value == ((UIntProperty)p2).Value },
                { typeof(VectorDoubleProperty), (p1, p2) => DoubleComparer.Equals(((VectorDoubleProperty)p1).Value, ((VectorDoubleProperty)p2).Value) },
                { typeof(VectorIntProperty), (p1, p2) => ((VectorIntProperty)p1).Value.SequenceEqual(((VectorIntProperty)p2).Value) },
                { typeof(VersionProperty), (p1, p2) => ((VersionProperty)p1).Value == ((VersionProperty)p2).Value }
            };

        /// <summary>
        /// Gets comparer for certain property type. 
        /// </summary>
        /// <param name="type">Type of property to return the corresponding comparer for.</param>
        /// <returns>Function that compares two instances of property type and returns is the property equal or not.</returns>
        public static Func<PropertyBase, PropertyBase, bool> GetComparer(Type type)
        {
            // TryGetValue needs the exact runtime type, so a subclass of a listed property type is
            // not found.
            if (ComparersDictionaries.TryGetValue(type, out var comparer))
            { 
                return comparer;
            }

            throw new ArgumentException("Given property base from HipcConfiguration is not found for comparison.", nameof(type));
        }

        /// <summary>
        /// Two null matrices are equal, and exactly one null matrix is unequal.
        /// </summary>
        private static bool Compare(int[][] a, int[][] b)
        {
            if (a == null)
            {
                return b == null;
            }

            if (b == null || a.Length != b.Length)
            {
                return false;
            }

            // Rows are paired by index and compared in order, so [[1,2],[3]] equals [[1,2],[3]]
            // but not [[1,2],[4]]. Differing outer lengths were already rejected above.
            return a.Select((x, i) => x.SequenceEqual(b[i])).All(x => x);
        }
    }
}
