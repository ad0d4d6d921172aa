using System.Collections;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts;

public static partial class HiDataExtensions
{
    /// <summary>
    /// Select the data for a single side based on <see cref="Side"/>.
    /// </summary>
    /// <param name="data">The data for both sides.</param>
    /// <param name="side">The side to select.</param>
    /// <typeparam name="T">The data type.</typeparam>
    /// <returns>The data for the selected side.</returns>
    /// <remarks>If <see cref="Side.Left"/> is passed as argument then the left data will be returned.
    /// Otherwise the right data is returned.</remarks>
    public static T GetDataForSide<T>(this HiData<T> data, Side side)
    {
        // Any side other than Left, including an undefined enum value, selects the right data.
        return side == Side.Left ? data.Left : data.Right;
    }

    /// <summary>
    /// Checks whether two <see cref="HiData{T}"/> objects contain equal element values
    /// as defined by the supplied equality comparer function.
    /// </summary>
    /// <param name="source">Source <see cref="HiData{T}"/>.</param>
    /// <param name="toCompare"><see cref="HiData{T}"/> to compare to.</param>
    /// <param name="equalityComparer">The function used to compare values of <typeparamref name="T"/>.</param>
    /// <typeparam name="T">The type of the element values.</typeparam>
    /// <returns>True if the <see cref="HiData{T}"/> elements are all equal as defined by the equality comparer, false otherwise.</returns>
    public static bool ElementsEqual<T>(this HiData<T> source, HiData<T> toCompare, Func<T, T, bool> equalityComparer)
    {
        // Short-circuits, so the right pair is not compared when the left pair already differs.
        return equalityComparer(source.Left, toCompare.Left) && equalityComparer(source.Right, toCompare.Right);
    }
    
    /// <summary>
    /// Verifies that both elements in the <see cref="HiData{T}"/> matches a predicate.
    /// </summary>
    /// <param name="data">The <see cref="HiData{T}"/> instance containing both values.</param>
    /// <param name="predicate">The function defining the matching criteria.</param>
    /// <typeparam name="T">The type of the 'left' and 'right' values.</typeparam>
    /// <returns>True if both values match the predicate, false otherwise.</returns>
    public static bool Both<T>(this HiData<T> data, Func<T, bool> predicate)
    {
        // Short-circuits: when the left value fails, the predicate is never run on the right
        // value.
        return predicate(data.Left) && predicate(data.Right);
    }
    
    /// <summary>
    /// Verifies that any element of the <see cref="HiData{T}"/> matches a predicate.
    /// </summary>
    /// <param name="data">The <see cref="HiData{T}"/> instance containing the data.</param>
    /// <param name="predicate">The function defining the matching criteria.</param>
    /// <typeparam name="T">The type of the 'left' and 'right' values.</typeparam>
    /// <returns>True if any of the values match the predicate, false otherwise.</returns>
    public static bool Any<T>(this HiData<T> data, Func<T, bool> predicate)
    {
        // Short-circuits: when the left value matches, the predicate is never run on the right
        // value.
        return predicate(data.Left) || predicate(data.Right);
    }
    
    /// <summary>
    /// Verifies that one of the two elements of the <see cref="HiData{T}"/> matches a predicate.
    /// </summary>
    /// <param name="data">The <see cref="HiData{T}"/> instance containing the data.</param>
    /// <param name="predicate">The function defining the matching criteria.</param>
    /// <typeparam name="T">The type of the 'left' and 'right' values.</typeparam>
    /// <returns>True if either of the values match the predicate, false otherwise. If both match, then false is returned.</returns>
    public static bool OneOfPair<T>(this HiData<T> data, Func<T, bool> predicate)
    {
        // XOR runs the predicate on both sides and is true only when exactly one matches, so
        // both-true and both-false give false.
        return predicate(data.Left) ^ predicate(data.Right);
    }

    /// <summary>
    /// Transforms both elements of <see cref="HiData{T}"/> using the provided transformation function.
    /// </summary>
    /// <param name="input"><see cref="HiData{T}"/> whose elements to transform.</param>
    /// <param name="transformation">The transformation function to apply to both elements of the <see cref="HiData{T}"/>.</param>
    /// <typeparam name="TIn">The input type.</typeparam>
    /// <typeparam name="TOut">The output type.</typeparam>
    /// <returns>A new <see cref="HiData{T}"/> containing the transformed elements.</returns>
    public static HiData<TOut> Select<TIn, TOut>(this HiData<TIn> input, Func<TIn, TOut> transformation)
    {
        // The left value is transformed before the right, which matters only if the transformation
        // has side effects.
        return new HiData<TOut>(transformation(input.Left), transformation(input.Right));
    }

    /// <summary>
    /// Returns both provided members of the <see cref="HiData{T}"/>, as an enumerable of <typeparamref name="T"/>.
    /// In the case one or both members are <c>null</c>, they are left out from the resulting enumerable.
    /// </summary>
    /// <param name="hiData">The source object.</param>
    /// <typeparam name="T">The type of the 'left' and 'right' properties of the provided <see cref="HiData{T}"/>, and the type to return.</typeparam>
    /// <returns>The left and right properties of <see cref="HiData{T}"/> as a two-element enumerable. If either property is <c>null</c>, it is omitted.</returns>
    public static IEnumerable<T> ToEnumerable<T>(this HiData<T> hiData)
    {
        // The enumeration is lazy and yields zero, one or two items, always left before right. For
        // non-nullable value types neither side is ever skipped.
        if (hiData.Left != null)
        {
            yield return hiData.Left;
        }

        if (hiData.Right != null)
        {
            yield return hiData.Right;
        }
    }
}

/// <summary>
/// <see cref="IObservable{T}"/> extension methods for specific <see cref="HiData{T}"/> operations.
/// </summary>
public static partial class HiDataExtensions
{
    /// <summary>
    /// Returns the left value of each <see cref="HiData{T}"/> in the reactive stream.
    /// </summary>
    /// <param name="source">The reactive stream containing the <see cref="HiData{T}"/>.</param>
    /// <typeparam name="T">The type of the 'left' and 'right' properties of the provided <see cref="HiData{T}"/>, and the type to return.</typeparam>
    /// <returns>The reactive stream of source values.</returns>
    public static IObservable<T> Left<T>(this IObservable<HiData<T>> source)
    {
        // Projects every notification, so repeated left values are still emitted. Chain
        // DistinctUntilChanged to drop repeats.
        return source.Select(d => d.Left);
    }
    
    /// <summary>
    /// Returns the right value of each <see cref="HiData{T}"/> in the reactive stream.
    /// </summary>
    /// <param name="source">The reactive stream containing the <see cref="HiData{T}"/>.</param>
    /// <typeparam name="T">The type of the 'left' and 'right' properties of the provided <see cref="HiData{T}"/>, and the type to return.</typeparam>
    /// <returns>The reactive stream of source values.</returns>
    public static IObservable<T> Right<T>(this IObservable<HiData<T>> source)
    {
        return source.Select(d => d.Right);
    }
    
    /// <summary>
    /// Transforms both elements in a reactive stream using the provided transformation function. They are propagated
    /// together in a <see cref="HiData{T}"/>.
    /// </summary>
    /// <param name="source">The reactive stream containing the <see cref="HiData{T}"/>.</param>
    /// <param name="transformation">The transformation function to apply to both elements in the <see cref="HiData{T}"/>.</param>
    /// <typeparam name="TIn">The input type.</typeparam>
    /// <typeparam name="TOut">The output type.</typeparam>
    /// <returns>The reactive stream of source values.</returns>
    public static IObservable<HiData<TOut>> SelectAll<TIn, TOut>(this IObservable<HiData<TIn>> source, Func<TIn, TOut> transformation)
    {
        // Each notification is transformed on both sides, left first, into a new HiData.
        return source.Select(input => new HiData<TOut>(transformation(input.Left), transformation(input.Right)));
    }
    
    /// <summary>
    /// Filters source data in a stream, so data that is equal to the previously propagated value will not be
    /// emitted. Uses the default equality comparer for the data type.
    /// </summary>
    /// <param name="source">The source data to filter.</param>
    /// <typeparam name="T">The dataset type.</typeparam>
    /// <returns>The source stream with repeated values removed.</returns>
    public static IObservable<HiData<T>> DistinctUntilAnyChanged<T>(this IObservable<HiData<T>> source)
    {
        // The first value is always emitted. Later values are dropped only when both sides equal
        // the previously emitted pair.
        return source.DistinctUntilChanged(new HiDataEqualityComparer<T>());
    }
    
    /// <summary>
    /// Filters source data in a stream, so data that is equal to the previously propagated value will not be
    /// emitted. Uses the supplied equality comparer for the data type.
    /// </summary>
    /// <param name="source">The source data to filter.</param>
    /// <param name="equalityComparer">The function to compare each element.</param>
    /// <typeparam name="T">The dataset type.</typeparam>
    /// <returns>The source stream with repeated values removed.</returns>
    public static IObservable<HiData<T>> DistinctUntilAnyChanged<T>(this IObservable<HiData<T>> source, Func<T, T, bool> equalityComparer)
    {
        // The supplied function is applied per side. A pair is dropped only when it returns true
        // for both left and right.
        return source.DistinctUntilChanged(new HiDataEqualityComparer<T>(equalityComparer));
    }
}

/// <summary>
/// An equality comparer for <see cref="HiData{T}"/>. 
/// </summary>
public sealed class HiDataEqualityComparer<T> : IEqualityComparer<HiData<T>>
{
    private readonly Func<T, T, bool> _comparer;

    public HiDataEqualityComparer()
    {
        // Compares with the element type's own Equals override against the previous element.
        _comparer = (p, c) => p?.Equals(c) ?? false;
    }

    /// <summary>
    /// The function is stored as given and called with the x element first and the y element
    /// second.
    /// </summary>
    public HiDataEqualityComparer(Func<T, T, bool> comparer)
    {
        _comparer = comparer;
    }
    
    public bool Equals(HiData<T>? x, HiData<T>? y)
    {
        // Also covers both arguments being null, which counts as equal.
        if (ReferenceEquals(x, y)) return true;
        if (ReferenceEquals(x, null)) return false;
        if (ReferenceEquals(x, null)) return false;
        // A null y gives a null type here, so the pair is unequal. Instances of different runtime
        // types, such as subclasses, are never equal.
        if (x.GetType() != y?.GetType()) return false;
        // Both sides must match for the pairs to count as equal.
        return _comparer(x.Left, y.Left) && _comparer(x.Right, y.Right);
    }
    
    public int GetHashCode(HiData<T> obj)
    {
        // The hash is built from both elements with their default hashing.
        return HashCode.Combine(obj.Left, obj.Right);
    }
}
