/*
 * Provides a left outer join built from GroupJoin and SelectMany: each element of the first
 * sequence appears once per matching element of the second, or once on its own through
 * firstSelector when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpConfig.Core
{
    public static class LinqExtensions
    {
        internal static IEnumerable<TResult> LeftJoin<TA, TB, TKey, TResult>(
            this IEnumerable<TA> a,
            IEnumerable<TB> b,
            Func<TA, TKey> selectKeyA,
            Func<TB, TKey> selectKeyB,
            Func<TA, TResult> firstSelector,
            Func<TA, TB, TResult> bothSelector,
            IEqualityComparer<TKey>? comparer = null)
        {
            // Each match is tagged true, so the default pair from DefaultIfEmpty, whose Key is
            // false, marks an unmatched element even when a default TB could be a real value; e.g.
            // a = [1, 2], b = [1, 1] with identity keys gives bothSelector(1, 1) twice, then
            // firstSelector(2). A null comparer means the default equality comparer.
            return a.GroupJoin(
                        b,
                        selectKeyA,
                        selectKeyB,
                        (f, ss) => PairWith(f, ss.Select(s => PairWith(true, s))),
                        comparer)
                    .SelectMany(
                        j => j.Value.DefaultIfEmpty(),
                        (j, s) => !s.Key ? firstSelector(j.Key) : bothSelector(j.Key, s.Value));

            static KeyValuePair<TK, TV> PairWith<TK, TV>(TK k, TV v)
            {
                return new KeyValuePair<TK, TV>(k, v);
            }
        }
    }
}
