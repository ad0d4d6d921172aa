namespace Galmeria.Phoenix.CommonUI
{
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Represents a thing which has two sides and where the Left side is
    /// considered the default or _requested_ location of the thing but the
    /// thing can be (temporarily) dynamically dragged or flipped to the Right
    /// side as-needed but in either case only ever exists in a single location
    /// at any time.
    /// </summary>
    /// <typeparam name="T">The type of the thing that can be flipped.</typeparam>
    [DebuggerDisplay("({Left}, {Right})")]
    public class ReadOnlySideable<T>
    {
        /// <summary>
        /// Both fields are readonly, so each side is fixed at construction. Changing a side means
        /// creating a new instance.
        /// </summary>
        private readonly T left;
        private readonly T right;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlySideable{T}" /> class.
        /// </summary>
        public ReadOnlySideable()
        {
            // Both sides are default(T): null for reference types, and the zero or default value
            // for value types.
            this.left = default;
            this.right = default;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlySideable{T}" /> class.
        /// </summary>
        /// <param name="left">The thing on the left side.</param>
        /// <param name="right">The thing on the right side.</param>
        public ReadOnlySideable(T left, T right)
        {
            this.left = left;
            this.right = right;
        }

        /// <summary>
        /// Gets the thing on the Left side.
        /// </summary>
        public T Left
        {
            get { return this.left; }
        }

        /// <summary>
        /// Gets thing on the Right side.
        /// </summary>
        public T Right
        {
            get { return this.right; }
        }

        /// <summary>
        /// Gets the thing on the desired side (Left or Right).
        /// </summary>
        /// <param name="side">The side to get (use `StrictSide.Left` for Left lookup).</param>
        public T this[StrictSide side]
        {
            // Any StrictSide value other than Left, including undefined ones, returns Right.
            get { return side == StrictSide.Left ? this.Left : this.Right; }
        }
    }

    /// <summary>
    /// Extensions methods for the ReadOnlySideable class.
    /// </summary>
    public static class ReadOnlySideableExtensions
    {
        /// <summary>
        /// Enumerates the things on the Left and Right sides that are not null.
        /// </summary>
        /// <param name="readOnlySideable">The readOnlySideable.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="readOnlySideable"/> is null.</exception>
        public static IEnumerable<T> AsEnumerable<T>(this ReadOnlySideable<T> readOnlySideable)
        {
            // This is an iterator, so the null check runs only when enumeration begins. Calling
            // AsEnumerable(null) without enumerating does not throw.
            if (readOnlySideable == null)
            {
                throw new System.ArgumentNullException(nameof(readOnlySideable), "ReadOnlySideable should not be null.");
            }

            // Yields zero, one or two items, Left before Right. For a non-nullable value type T,
            // both sides are always yielded, default values included.
            if (readOnlySideable.Left != null)
            {
                yield return readOnlySideable.Left;
            }

            if (readOnlySideable.Right != null)
            {
                yield return readOnlySideable.Right;
            }
        }

        /// <summary>
        /// A read-only copy of both sides (the connect flow hands conflicts on so).
        /// </summary>
        public static ReadOnlySideable<T> ToReadOnly<T>(this Sideable<T> sideable)
        {
            return new ReadOnlySideable<T>(sideable.Left, sideable.Right);
        }
    }
}
