/*
 * Left and right pair of values of T: a read-only form with side lookups, presence checks, count
 * and enumeration, and a writable form adding setters, Flip and Clear.
 */
using System.Collections.Generic;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Extends IEnumerable&lt;T&gt;, so a foreach over it works directly.
    /// </summary>
    public interface ISideableReadOnly<T> : IEnumerable<T>
    {
        T Left { get; }
        T Right { get; }

        T this[ StrictSide side ] { get; }
        bool Contains(T value);
        bool HasSide(StrictSide side);
        bool HasLeft { get; }
        bool HasRight { get; }
        bool HasBoth { get; }
        bool HasAny { get; }
        int Count { get; }
        T GetSide(StrictSide side);
        T GetAny { get; }

        IEnumerable<StrictSide> StrictSides { get; }
        /// <summary>
        /// Gives the sides in the opposite order to StrictSides.
        /// </summary>
        IEnumerable<StrictSide> StrictSidesReverse { get; }
    }

    /// <summary>
    /// This is the writable form. A missing side reads as default(T).
    /// </summary>
    public interface ISideable<T> : ISideableReadOnly<T>
    {
        /// <summary>
        /// The new keyword redeclares Left, Right and the indexer with setters; the read-only
        /// getters are hidden, not replaced.
        /// </summary>
        new T Left { get; set; }
        new T Right { get; set; }
        new T this[ StrictSide side ] { get; set; }


        void Flip();
        void Clear();
        void Clear(StrictSide side);
    }
}
