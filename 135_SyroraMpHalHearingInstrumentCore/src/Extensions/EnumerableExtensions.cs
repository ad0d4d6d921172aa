/*
 * Runs an action on every item of any sequence, in enumeration order and at once, so deferred
 * queries are enumerated.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.HearingInstrumentCore.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (T item in enumerable)
            {
                action(item);
            }
        }
    }
}
