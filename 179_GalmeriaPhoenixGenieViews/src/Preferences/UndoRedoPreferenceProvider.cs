using System;
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    /// <summary>
    /// Provides default setting for USU
    /// </summary>
    [Export(typeof(IPreferenceProvider), typeof(IPreferenceFactoryDefaultsProvider), IsSingleton = true)]
    public class UndoRedoPreferenceProvider : PreferenceProviderBase, IPreferenceFactoryDefaultsProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UndoRedoPreferenceProvider"/> class.
        /// </summary>
        /// <param name="preferencePersister">The preference persister.</param>
        [ImportingConstructor]
        public UndoRedoPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            // Only the AutoReset element is handled here. It is kept in the system scope.
            Category = "UndoRedo";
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
                case "AutoReset":
                    {
                        // The value is stored as the UndoRedoResetHistory enum in the system
                        // scope.
                        return PreferencePersister.LoadValue<UndoRedoResetHistory>(path, StorageScope.System);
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
                case "AutoReset":
                    {
                        // The save uses the system scope so the reader in GetPreference finds it.
                        PreferencePersister.SaveValue(path, value, StorageScope.System);
                        break;
                    }

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }

        /// <summary>
        /// Loads settings for this provider into the factory defaults.
        /// </summary>
        /// <param name="factoryDefaults">the dictionary of factory default preferences used as an accessor to each provider.</param>
        /// <param name="extraTypes">Any extra types that need to be serialized in the respective storage types.</param>
        public void LoadDefaultPreferences(IDictionary<string, object> factoryDefaults, IList<Type> extraTypes)
        {
            // This key is written into the shared factory defaults dictionary. Its first part must
            // equal the Category "UndoRedo" and its last part the "AutoReset" element. The default
            // is Off.
            factoryDefaults["UndoRedo.Standard.AutoReset"] = UndoRedoResetHistory.Off;
        }
    }
}
