/*
 * Builds a list resource provider from a set of resource models.
 */
using System.Collections.Generic;
using Syrora.SoundStudio.Model.Resources;

namespace Syrora.SoundStudio.Data.Resources
{
    internal interface ILocalizedResourceProvider
    {
        IListResourceProvider GetProviderForList(IEnumerable<ResourceModel> resources);
    }
}
