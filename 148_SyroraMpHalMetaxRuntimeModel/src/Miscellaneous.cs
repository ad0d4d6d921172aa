/*
 * A miscellaneous node that keeps the instances created from it and builds its locator lazily on
 * the first GetLocator call. Only the RuntimeActionView category with a Key yields an
 * ActionContentRamLocator; every other case yields null, and Lazy caches that result as well.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel;

internal class Miscellaneous : Node, ISopiLocatorProvider
{
    private readonly Lazy<Locator> locator;
    public List<MiscellaneousInstance> Instances { get; private set; }
    public Locator GetLocator()
    {
        return locator.Value;
    }
    public Miscellaneous()
    {
        Instances = new List<MiscellaneousInstance>();
        locator = new Lazy<Locator>(BuildLocator);
    }

    private Locator BuildLocator()
    {
        switch (Category)
        {
            case Category.RuntimeActionView:
            {
                Locator? result = null;
                if (Key != null)
                {
                    result = new ActionContentRamLocator
                    {
                        ActionKey = Key.Value,
                    };
                }

                return result;
            }
        }

        return null;
    }
}
