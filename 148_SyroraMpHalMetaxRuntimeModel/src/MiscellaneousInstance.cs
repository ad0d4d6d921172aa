/*
 * An instance node whose prototype, if present, must be a Miscellaneous. Its locator is built
 * lazily from Category and Key on the first GetLocator call and cached: RuntimeActionInstancePack
 * with a key gives an ActionContentNvramLocator, DeviceInfoEntryPack gives a HiidNvramLocator, and
 * anything else gives null.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel;

internal class MiscellaneousInstance : Node, ISopiLocatorProvider
{
    private readonly Lazy<Locator> locator;
    public int? Index { get; }

    /// <summary>
    /// Returns null without a prototype and throws when the prototype is some other node type.
    /// </summary>
    public Miscellaneous? MiscellaneousReference
    {
        get
        {
            if (Prototype == null)
            {
                return null;
            }

            if (Prototype is not Miscellaneous miscellaneous)
            {
                throw new InvalidOperationException("The Miscellaneous reference is invalid.");
            }

            return miscellaneous;
        }
    }

    public Locator GetLocator()
    {
        return locator.Value;
    }
    public MiscellaneousInstance(int? index)
    {
        Index = index;
        locator = new Lazy<Locator>(BuildLocator);
    }

    private Locator BuildLocator()
    {
        switch (Category)
        {
            case Category.RuntimeActionInstancePack:
            {
                Locator? result = null;
                if (Key != null)
                {
                    result = new ActionContentNvramLocator
                    {
                        ActionKey = Key.Value,
                    };
                }

                return result;
            }

            // Requires a Key: reading Value on a null Key throws InvalidOperationException.
            case Category.DeviceInfoEntryPack:
                return new HiidNvramLocator
                {
                    HiidKey = Key!.Value,
                };
        }

        return null;
    }
}
