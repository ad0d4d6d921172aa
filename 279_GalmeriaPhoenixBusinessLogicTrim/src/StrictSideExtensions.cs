/*
 * Builds a new Sideable holding each strict side's value converted by the given function or, when
 * none is given, by Convert.ChangeType with the invariant culture.
 */
using System;
using System.Globalization;
using JetBrains.Annotations;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;


namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    internal static class StrictSideExtensions
    {
        [UsedImplicitly()]
        internal static Sideable<T2> ConvertTo<T, T2>(this Sideable<T> sideable, Func<T, T2> func = null) where T : class
        {
            func = func ?? (arg => (T2)Convert.ChangeType(arg, typeof(T2), CultureInfo.InvariantCulture));

            var output = new Sideable<T2>();
            sideable.StrictSides().ForEach(side => output.Assign(side, func(sideable.Value(side))));
            return output;
        }
    }
}
