using Syrora.MpHal.MetaxRuntimeModel;
using System.Collections.Generic;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// Cache for End User Settings (EUS).
    /// </summary>
    public interface IEusCache
    {
        /// <summary>
        /// Clears the cache.
        /// </summary>
        void Clear();

        /// <summary>
        /// Adds or updates the given EUS in the cache.
        /// </summary>
        /// <param name="endUserSettings">The EUS to add or update.</param>
        void AddOrUpdate(IEnumerable<EndUserSettings> endUserSettings);

        /// <summary>
        /// Gets the EUS that have values other than the ones currently cached.
        /// </summary>
        /// <param name="endUserSettings">The given EUS to extract the new values from.</param>
        /// <returns>The EUS which values other than the currently cached ones.</returns>
        IEnumerable<EndUserSettings> GetChangedEndUserSettings(IEnumerable<EndUserSettings> endUserSettings);

        /// <summary>
        /// Removes the EUS matching the given name from the cache.
        /// </summary>
        /// <param name="names">The name of the EUS to clear (i.e. remove from cache).</param>
        void Clear(IEnumerable<string> names);
    }
}
