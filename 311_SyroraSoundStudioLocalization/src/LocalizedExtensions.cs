/*
 * Fluent helpers that wrap one ILocalized source, a sequence of sources or a plain value in the
 * matching localized type, passing the arguments straight to its constructor.
 */
using System;
using System.Collections.Generic;

namespace Syrora.SoundStudio.Localization
{
    public static class LocalizedExtensions
    {
        public static ILocalized<TOut> ToDeriveLocalized<TIn, TOut>(this ILocalized<TIn> baseLocalized, Func<TIn, TOut> transformationFunc)
            where TOut : class
        {
            return new DerivedLocalized<TIn, TOut>(baseLocalized, transformationFunc);
        }

        /// <summary>
        /// Combines a whole sequence of sources; the transform receives all their values as one
        /// enumerable.
        /// </summary>
        public static ILocalized<TOut> ToDeriveLocalized<TIn, TOut>(this IEnumerable<ILocalized<TIn>> baseLocalized, Func<IEnumerable<TIn>, TOut> transformationFunc)
            where TOut : class
        {
            return new DerivedListLocalized<TIn, TOut>(baseLocalized, transformationFunc);
        }

        public static IEditableLocalized<T> ToEditable<T>(this ILocalized<T> baseLocalized) where T : class
        {
            return new EditableLocalized<T>(baseLocalized);
        }

        /// <summary>
        /// Has no class constraint, so value types can be wrapped too.
        /// </summary>
        public static ILocalized<T> ToConstantLocalized<T>(this T that)
        {
            return new ConstantLocalized<T>(that);
        }
    }
}
