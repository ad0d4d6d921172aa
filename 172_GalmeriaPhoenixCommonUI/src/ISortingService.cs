using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Central service for automatically sorting unordered lists with support for sorting strategy per context (e.g. audiogram, channel data labels, ...).
    /// </summary>
    public interface ISortingService
    {
        /// <summary>
        /// Sorts the provided items according the strategy registered with the current phoenix customization setting.
        /// </summary>
        /// <typeparam name="T">Type of the items to be sorted</typeparam>
        /// <param name="context">the context for which sorting should happen (e.g. audiogram, channel data labels, ...)</param>
        /// <param name="items">the items to be sortd.</param>
        /// <param name="idResolver">The function to resolve the id used in comparison.</param>
        /// <param name="labelResolver">The function to resolve the label used in comparison.</param>
        /// <param name="ignoreCase">Boolean flag to indicate if case of strings should be ignored.</param>
        /// <returns>Returns an always sorted list. Null or empty list in case of null or empty input.</returns>
        IEnumerable<T> Sort<T>(string context, IEnumerable<T> items, Func<T, string> idResolver = null, Func<T, string> labelResolver = null, bool ignoreCase = false);

        /// <summary>
        /// Registers a sorting strategy for a given context.
        /// </summary>
        /// <param name="context">The context for which the strategy should be registered.</param>
        /// <param name="strategy">The strategy to register.</param>
        void Register(string context, ISortingStrategy strategy);
    }
}
