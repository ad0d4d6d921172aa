/*
 * Sorts items using caller-supplied id and label resolvers, optionally ignoring case.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI
{
    public interface ISortingStrategy
    {
        IEnumerable<T> Sort<T>(IEnumerable<T> items, Func<T, string> idResolver, Func<T, string> labelResolver, bool ignoreCase);
    }
}
