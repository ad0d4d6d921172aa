/*
 * Compares two key-value pairs by key and by value, checking arrays and jagged arrays element by
 * element instead of comparing references. Values must have the same runtime type to match, and
 * only the types listed in the switch can ever be equal. GetHashCode uses the key alone, so pairs
 * that Equals accepts always hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.FittingManager
{
    /// <summary>
    /// Comparer for items in the multiple fe files.
    /// </summary>
    public class PropertyEqualityComparer : IEqualityComparer<KeyValuePair<string, object>>
    {
        /// <inheritdoc />
        public bool Equals(KeyValuePair<string, object> x, KeyValuePair<string, object> y)
        {
            // Checked first so the casts below cannot fail: a boxed int 1 and a boxed long 1
            // already differ here. Two null values pass, since both give a null type.
            if (x.Value?.GetType() != y.Value?.GetType())
            {
                return false;
            }

            if (x.Key != y.Key)
            {
                return false;
            }

            // After the type check, reaching here with one null means both are null, which counts
            // as equal.
            if (x.Value == null || y.Value == null)
            {
                return x.Value == y.Value;
            }

            switch (x.Value)
            {
                case bool xBool:
                    return xBool == (bool)y.Value;
                case DateTime xDateTime:
                    return xDateTime == (DateTime)y.Value;
                // The == operator treats NaN as unequal to itself, while the SequenceEqual checks
                // on double arrays below use Equals, which treats NaN as equal.
                case double xDouble:
                    return xDouble == (double)y.Value;
                case int xInt:
                    return xInt == (int)y.Value;
                // Jagged arrays must match in row count and then row by row; rows of different
                // length differ.
                case double[][] xArrayofDoubleArray:
                    double[][] yArrayofDoubleArray = (double[][])y.Value;
                    if (xArrayofDoubleArray.Length != yArrayofDoubleArray.Length)
                    {
                        return false;
                    }

                    for (int i = 0; i < xArrayofDoubleArray.Length; i++)
                    {
                        if (!xArrayofDoubleArray[i].SequenceEqual(yArrayofDoubleArray[i]))
                        {
                            return false;
                        }
                    }

                    return true;
                case int[][] xArrayofIntArray:
                    int[][] yArrayofIntArray = (int[][])y.Value;
                    if (xArrayofIntArray.Length != yArrayofIntArray.Length)
                    {
                        return false;
                    }

                    for (int i = 0; i < xArrayofIntArray.Length; i++)
                    {
                        if (!xArrayofIntArray[i].SequenceEqual(yArrayofIntArray[i]))
                        {
                            return false;
                        }
                    }

                    return true;
                case string xString:
                    return xString == (string)y.Value;
                case uint xUint:
                    return xUint == (uint)y.Value;
                case double[] xArrayOfDoubles:
                    return xArrayOfDoubles.SequenceEqual((double[])y.Value);
                case int[] xArrayOfInts:
                    return xArrayOfInts.SequenceEqual((int[])y.Value);
                case Version xVersion:
                    return xVersion.Equals((Version)y.Value);
                // Any other value type, including lists or other array types, is unequal even to
                // the same instance.
                default:
                    return false;
            }
        }

        /// <inheritdoc />
        public int GetHashCode(KeyValuePair<string, object> obj)
        {
            // Only the key feeds the hash, which stays consistent with Equals because equal pairs
            // share a key. The constant is 972375478; a null key makes the nullable sum null and
            // the hash 0.
            return unchecked(2 * 486187739 + obj.Key?.GetHashCode()) ?? 0;
        }
    }
}
