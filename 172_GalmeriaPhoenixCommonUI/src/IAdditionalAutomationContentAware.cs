/*
 * Two internal contracts work together here: an object that accepts and drops providers, and
 * providers that each return a read-only list of extra content objects.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI
{
    internal interface IAdditionalAutomationContentAware
    {
        void RegisterPlaceableContentItemsProvider(IAdditionalAutomationContentItemsProvider placeableContentItemsProvider);

        void UnregisterPlaceableContentItemsProvider(IAdditionalAutomationContentItemsProvider placeableContentItemsProvider);
    }

    internal interface IAdditionalAutomationContentItemsProvider
    {
        /// <summary>
        /// Items are typed as plain objects, so a provider can supply content of any kind.
        /// </summary>
        IReadOnlyList<object> GetAdditionalContent();
    }
}
