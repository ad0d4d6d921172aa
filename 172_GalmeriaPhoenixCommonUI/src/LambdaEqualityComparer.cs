/*
 * An equality comparer that delegates equality to the function it is given.
 */
namespace Galmeria.Phoenix.CommonUI;

public class LambdaEqualityComparer<T> : IEqualityComparer<T>
{
    private readonly Func<T, T, bool> comparer;

    public LambdaEqualityComparer(Func<T, T, bool> comparer)
    {
        this.comparer = comparer;
    }

    public bool Equals(T x, T y)
    {
        return comparer(x, y);
    }

    /// <summary>
    /// Every object hashes to 0, so hash-based collections put all items in one bucket and compare
    /// them only through the delegate.
    /// </summary>
    public int GetHashCode(T obj)
    {
        return 0;
    }
}
