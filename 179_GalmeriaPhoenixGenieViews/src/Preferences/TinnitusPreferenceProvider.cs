using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    /// <summary>
    /// Provider of the Tinnitus preferences.
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class TinnitusPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TinnitusPreferenceProvider"/> class.
        /// </summary>
        /// <param name="preferencePersister">The preference persister.</param>
        [ImportingConstructor]
        public TinnitusPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "Tinnitus";
        }
        
        /// <summary>
        /// Used to retrieve a preference value from the storage
        /// </summary>
        /// <param name="path">The preference path to retrieve.</param>
        /// <param name="type">The type of the preference that is being requested.</param>
        /// <returns>The preference retrieved from the persisted storage.</returns>
        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                // The warning-shown and safety flags are kept per user, so each user sees these
                // warnings independently.
                case "WasSafetyLevelExceeded":
                case "WasAgeWarningAlreadyShown":
                case "WasTinnitusVCSafetyLevelWarningAlreadyShown":
                case "WasReadOnlyWarningAlreadyShown":
                    {
                        return PreferencePersister.LoadValue<bool>(path, StorageScope.User);
                    }

                case "DefaultSound":
                    {
                        // The default sound and the side coupling state are transient, unlike the
                        // flags above.
                        return PreferencePersister.LoadValue<string>(path, StorageScope.Transient);
                    }
                case "DefaultSideCouplingState":
                    {
                        return PreferencePersister.LoadValue<bool>(path, StorageScope.Transient);
                    }
                case "TinnitusBandsResolutionReduced":
                case "TinnitusBandsResolution3":
                    {
                        // Both band resolution values are stored as ints in the user scope.
                        return PreferencePersister.LoadValue<int>(path, StorageScope.User);
                    }
                default:
                    return base.GetPreference(path, type);
            }
        }


        /// <summary>
        /// Used to set a preference value in the local storage
        /// </summary>
        /// <typeparam name="T">The type of the preference value being set.</typeparam>
        /// <param name="path">The path of the preference being set.</param>
        /// <param name="value">The preference value being set.</param>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            // The grouping here differs from GetPreference, but each element keeps the same scope
            // in both methods. Keep it that way when adding elements.
            switch (path.Element)
            {
                case "WasSafetyLevelExceeded":
                case "WasAgeWarningAlreadyShown":
                case "WasTinnitusVCSafetyLevelWarningAlreadyShown":
                case "WasReadOnlyWarningAlreadyShown":
                case "TinnitusBandsResolutionReduced":
                case "TinnitusBandsResolution3":
                    {
                        PreferencePersister.SaveValue(path, value, StorageScope.User);
                        break;
                    }

                case "DefaultSideCouplingState":
                case "DefaultSound":
                    {
                        PreferencePersister.SaveValue(path, value, StorageScope.Transient);
                        break;
                    }

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
