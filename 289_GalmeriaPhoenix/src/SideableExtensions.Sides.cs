using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix
{
    public static partial class SideableExtensions
    {
        /// <summary>
        /// True when at least one side is present.
        /// </summary>
        public static bool Any<T>(this Sideable<T> sideable)
        {
            return sideable.StrictSides().Any();
        }

        /// <summary>
        /// The present sides whose value matches the predicate, Left first.
        /// </summary>
        public static IEnumerable<StrictSide> SidesWhere<T>(this Sideable<T> sideable, Func<T, bool> predicate)
        {
            return sideable.StrictSides().Where(side => predicate(sideable.Value(side)));
        }
    }

    public static class NullableDoubleExtensions
    {
        /// <summary>
        /// Two missing values are equal; a missing and a present value are not; two present values
        /// are equal when they differ by no more than the tolerance.
        /// </summary>
        public static bool EqualsWithTolerance(this double? value, double? other, double tolerance)
        {
            if (!value.HasValue || !other.HasValue)
            {
                return !value.HasValue && !other.HasValue;
            }

            return Math.Abs(value.Value - other.Value) <= tolerance;
        }
    }
}
