/*
 * Compares two chip parameters by name and value. The same reference counts as equal, and a null
 * other parameter as unequal. After that the names and runtime value types must match. String and
 * int values compare by value and int arrays element by element, while any other value type,
 * including two null values, counts as unequal.
 */
using System;
using System.Linq;
using Syrora.MpHal.HiidTransformationEngine;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Extensions
{
    internal static class HiidChipParameterExtension
    {
        public static bool Equals(this HiidChipParameter chipParameter, HiidChipParameter otherChipParameter)
        {
            if (ReferenceEquals(chipParameter, otherChipParameter))
            {
                return true;
            }

            if (otherChipParameter is null)
            {
                return false;
            }

            if (chipParameter.Name != otherChipParameter.Name)
            {
                return false;
            }

            // Requiring the same runtime type here lets the casts below succeed without checks.
            if (chipParameter.Value?.GetType() != otherChipParameter.Value?.GetType())
            {
                return false;
            }

            if (chipParameter.Value is string str)
            {
                return str == (string)otherChipParameter.Value;
            }

            if (chipParameter.Value is int value)
            {
                return value == (int)otherChipParameter.Value;
            }

            if (chipParameter.Value is int[] array)
            {
                return array.SequenceEqual((int[])otherChipParameter.Value);
            }

            return false;
        }
    }
}
