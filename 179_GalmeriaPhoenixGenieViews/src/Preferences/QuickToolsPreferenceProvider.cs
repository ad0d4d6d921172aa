using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    /// <summary>
    /// Provider of the QuickTool preferences.
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class QuickToolsPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuickToolsPreferenceProvider"/> class.
        /// </summary>
        /// <param name="preferencePersister">The preference persister.</param>
        [ImportingConstructor]
        public QuickToolsPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            // This provider handles only the QuickToolsEnable element.
            Category = "QuickTools";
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
                // The flag is read as a bool from the transient scope. Every other element goes to
                // the base provider.
                case "QuickToolsEnable":
                    {
                        return PreferencePersister.LoadValue<bool>(path, StorageScope.Transient);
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
            switch (path.Element)
            {
                case "QuickToolsEnable":
                    {
                        // The flag is saved in the transient scope, the same scope GetPreference
                        // reads from.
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
