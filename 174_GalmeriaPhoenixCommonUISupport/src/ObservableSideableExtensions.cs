using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// The callers read an observable sideable as the sequence of its present sides' values (as Sideable&lt;T&gt;.AsEnumerable):
/// Left first, a side without value left out.
/// </summary>
public static class ObservableSideableExtensions
{
    public static IEnumerable<T> AsEnumerable<T>(this ObservableSideable<T> sideable)
    {
        if (sideable.HasLeft)
        {
            yield return sideable.Left;
        }

        if (sideable.HasRight)
        {
            yield return sideable.Right;
        }
    }

    public static bool Any<T>(this ObservableSideable<T> sideable, Func<T, bool> predicate) => sideable.AsEnumerable().Any(predicate);

    public static bool All<T>(this ObservableSideable<T> sideable, Func<T, bool> predicate) => sideable.AsEnumerable().All(predicate);

    public static IEnumerable<TResult> Select<T, TResult>(this ObservableSideable<T> sideable, Func<T, TResult> selector) => sideable.AsEnumerable().Select(selector);

    public static int Count<T>(this ObservableSideable<T> sideable, Func<T, bool> predicate) => sideable.AsEnumerable().Count(predicate);

    // 174's DemoFlexSupport asks for the sides whose value matches (as 289's Sideable<T>.SidesWhere: the present sides, Left first)
    public static IEnumerable<StrictSide> SidesWhere<T>(this ObservableSideable<T> sideable, Func<T, bool> predicate) => sideable.ToSideable.SidesWhere(predicate);

    // 179's TinnitusViewModel runs an action on each present side's value (its per-side max-wearing-time controls)
    public static void ForEach<T>(this ObservableSideable<T> sideable, Action<T> action)
    {
        foreach (var value in sideable.AsEnumerable())
        {
            action(value);
        }
    }
}
