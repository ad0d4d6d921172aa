/*
 * StringBuilder helpers that return the same builder for chaining: one appends only when a flag is
 * set, the other appends one transformed line per item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

namespace System.Text
{
    public static class Extensions
    {
        public static StringBuilder AppendIf(
            this StringBuilder builder, string value, bool predicate)
        {
            if (!predicate) return builder;
            return builder.Append(value);
        }

        public static StringBuilder AppendMany<T>(
            this StringBuilder builder, IEnumerable<T> values, Func<T,string> lineTransformer)
        {
            // Each value's text goes on its own line through AppendLine; an empty sequence leaves
            // the builder unchanged.
            values.ForEach(value =>
            {
                builder.AppendLine(lineTransformer(value));
            });
            return builder;
        }
    }
}
