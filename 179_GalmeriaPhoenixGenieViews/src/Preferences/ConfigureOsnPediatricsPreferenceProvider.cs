/*
 * Stores the ConfigureOsnPediatrics category's directionality and noise reduction settings, all in
 * client scope, and sends unknown elements to PreferenceProviderBase. The getter fixes a load type
 * per element: bool for the two switches, DirectionalityType and DirectionalityLevel for the two
 * directionality settings, and double for the two noise reduction levels.
 * ConfigureDnnPediatricsPreferenceProvider derives from this class, so changes here apply to both
 * categories.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class ConfigureOsnPediatricsPreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public ConfigureOsnPediatricsPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "ConfigureOsnPediatrics";
        }


        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "Directionality":
                case "NoiseReduction":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Client);

                case "DirectionalityOpenSoundNavigator":
                    return PreferencePersister.LoadValue<DirectionalityType>(path, StorageScope.Client);

                case "DirectionalityLevel":
                    return PreferencePersister.LoadValue<DirectionalityLevel>(path, StorageScope.Client);

                case "NoiseReductionAtLowExternalSoundLevel":
                case "NoiseReductionAtHighExternalSoundLevel":
                    return PreferencePersister.LoadValue<double>(path, StorageScope.Client);

                default:
                    return base.GetPreference(path, type);
            }
        }

        /// <summary>
        /// All six elements the getter knows are saved the same way in client scope. The listing
        /// order differs from the getter's and does not matter, but an element added to one switch
        /// must also be added to the other.
        /// </summary>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "Directionality":
                case "DirectionalityLevel":
                case "DirectionalityOpenSoundNavigator":
                case "NoiseReduction":
                case "NoiseReductionAtLowExternalSoundLevel":
                case "NoiseReductionAtHighExternalSoundLevel":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
