using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Extension methods for lists of <see cref="StrictSide"/>.
    /// </summary>
    public static class StrictSideExtensions
    {
        /// <summary>
        /// Order-insensitive comparison by count and membership, so duplicates can pass: [L, L] vs
        /// [L, R] counts as equal.
        /// </summary>
        public static bool AreSidesArrayNotEqual(
                this IList<StrictSide> xSides, 
                IList<StrictSide> ySides)
        {
            if (xSides == null && ySides == null)// if both are null, return false
            {
                return false;
            }
            if (xSides != null && ySides == null)// if yList is null, return true
            {
                return true;
            }
            // Only xSides is null here, because the earlier checks cover both null and only ySides
            // null.
            if (xSides == null)// if xSide is null, return true
            {
                return true;
            }
            if (xSides.Count != ySides.Count)// check number of items is equal or not
            {
                return true;
            }
            // all items of xSides should be contained in ySides
            return !xSides.All(x => ySides.Contains(x));
        }
    }
}
