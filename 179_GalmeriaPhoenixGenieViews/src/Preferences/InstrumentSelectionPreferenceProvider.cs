/*
 * Stores the "DefaultFamily" element of the InstrumentSelection category as a FamilyKey at device
 * scope and defers all other elements to the base provider. FamilyKey is registered with the
 * persister in the constructor, so the registration is done before this instance serves any read
 * or write. Reads always request FamilyKey, so saved values should be FamilyKey instances.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews.Preferences;

[Export(typeof(IPreferenceProvider), IsSingleton = true)]
public class InstrumentSelectionPreferenceProvider : PreferenceProviderBase
{
    [ImportingConstructor]
    public InstrumentSelectionPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
        : base(preferencePersister)
    {
        Category = "InstrumentSelection";
        // Register InstrumentSelectionManager.FamilyKey with the preference persister
        PreferencePersister.RegisterType(typeof(FamilyKey));
    }

    public override object GetPreference(PreferencePath path, Type type)
    {
        if (path.Element == "DefaultFamily")
        {
            // Device scope is used here, unlike the site scope of the in-situ audiometry provider.
            return PreferencePersister.LoadValue<FamilyKey>(path, StorageScope.Device);
        }

        return base.GetPreference(path, type);
    }

    public override void SetPreference<T>(PreferencePath path, T value)
    {
        if (path.Element == "DefaultFamily")
        {
            PreferencePersister.SaveValue(path, value, StorageScope.Device);
        }
        else
        {
            base.SetPreference(path, value);
        }
    }
}
