using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix
{
    /// <summary>
    /// Side-wise access to a <see cref="Sideable{T}"/>. A side counts as present when its value is
    /// not null, so for value types both sides are always present.
    /// </summary>
    public static partial class SideableExtensions
    {
        public static T Value<T>(this Sideable<T> sideable, StrictSide side)
        {
            return side == StrictSide.Left ? sideable.Left : sideable.Right;
        }

        public static void Assign<T>(this Sideable<T> sideable, StrictSide side, T value)
        {
            if (side == StrictSide.Left)
            {
                sideable.Left = value;
            }
            else
            {
                sideable.Right = value;
            }
        }

        /// <summary>
        /// The sides that have a value, Left first.
        /// </summary>
        public static IEnumerable<StrictSide> StrictSides<T>(this Sideable<T> sideable)
        {
            if (sideable.Left != null)
            {
                yield return StrictSide.Left;
            }

            if (sideable.Right != null)
            {
                yield return StrictSide.Right;
            }
        }

        public static bool HasSide<T>(this Sideable<T> sideable, StrictSide side)
        {
            return sideable.Value(side) != null;
        }

        public static bool HasBoth<T>(this Sideable<T> sideable)
        {
            return sideable.Left != null && sideable.Right != null;
        }

        public static IEnumerable<T> ValuesForSides<T>(this Sideable<T> sideable, IEnumerable<StrictSide> sides)
        {
            return sides.Select(side => sideable.Value(side));
        }

        public static bool HasOne<T>(this Sideable<T> sideable)
        {
            return (sideable.Left != null) != (sideable.Right != null);
        }

        public static StrictSide Flip(this StrictSide side)
        {
            return side == StrictSide.Left ? StrictSide.Right : StrictSide.Left;
        }

        /// <summary>
        /// The two sides, Left first (180's push-button overviews walk them as StrictSide.BothSides).
        /// </summary>
        extension(StrictSide)
        {
            public static StrictSide[] BothSides => new[] { StrictSide.Left, StrictSide.Right };
        }

        /// <summary>
        /// The values of the present sides, Left first.
        /// </summary>
        public static IEnumerable<T> AsEnumerable<T>(this Sideable<T> sideable)
        {
            return sideable.StrictSides().Select(side => sideable.Value(side));
        }

        public static bool Any<T>(this Sideable<T> sideable, Func<T, bool> predicate)
        {
            return sideable.AsEnumerable().Any(predicate);
        }

        public static bool All<T>(this Sideable<T> sideable, Func<T, bool> predicate)
        {
            return sideable.AsEnumerable().All(predicate);
        }

        /// <summary>
        /// Maps each present side; a missing side stays missing.
        /// </summary>
        public static Sideable<TResult> Select<T, TResult>(this Sideable<T> sideable, Func<T, TResult> selector)
        {
            var result = new Sideable<TResult>();
            foreach (var side in sideable.StrictSides())
            {
                result.Assign(side, selector(sideable.Value(side)));
            }

            return result;
        }
    }

    /// <summary>
    /// The strict sides in the order they are handled.
    /// </summary>
    public static class StrictSides
    {
        public static readonly StrictSide[] Both = { StrictSide.Left, StrictSide.Right };

        // No side (179's ConnectionModule resets the smart speaker handler's disconnected sides to it)
        public static readonly StrictSide[] None = Array.Empty<StrictSide>();
    }
}
