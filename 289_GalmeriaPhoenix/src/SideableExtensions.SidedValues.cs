namespace Galmeria.Phoenix
{
    /// <summary>
    /// The value of one side of a <see cref="Sideable{T}"/>, together with its side.
    /// </summary>
    public sealed class SidedValue<T>
    {
        public SidedValue(StrictSide side, T value)
        {
            this.Side = side;
            this.Value = value;
        }

        public StrictSide Side { get; }

        public T Value { get; }
    }

    public static partial class SideableExtensions
    {
        /// <summary>
        /// The values of <paramref name="sideable"/> on the sides that <paramref name="sides"/> holds.
        /// </summary>
        public static IEnumerable<SidedValue<T>> SidedValuesForSides<T, TSides>(this Sideable<T> sideable, Sideable<TSides> sides)
        {
            return sides.StrictSides().Select(side => new SidedValue<T>(side, sideable.Value(side))).ToList();
        }

        /// <summary>
        /// Projects each present side, passing the side along with its value.
        /// </summary>
        public static Sideable<TResult> Select<T, TResult>(this Sideable<T> sideable, Func<StrictSide, T, TResult> selector)
        {
            var result = new Sideable<TResult>();
            foreach (var side in sideable.StrictSides())
            {
                result.Assign(side, selector(side, sideable.Value(side)));
            }

            return result;
        }

        /// <summary>
        /// True when both hold values on exactly the same sides.
        /// </summary>
        public static bool SidesMatch<T, TOther>(this Sideable<T> sideable, Sideable<TOther> other)
        {
            return sideable.StrictSides().SequenceEqual(other.StrictSides());
        }
    }
}
