/*
 * Serves the RemoteAssistance preference category. A fixed table maps known element names to a
 * storage scope and a value type. Reads and writes for those names go straight to the persister
 * with that scope, and any other name falls through to the base provider. Factory defaults are
 * loaded by the configuration reader under the RemoteAssistanceFactoryDefaultPreferences key.
 */
using System;
using System.Collections.Generic;

using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences.FactoryDefaults;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Preferences
{
    [Export(new Type[] { typeof(IPreferenceProvider), typeof(IPreferenceFactoryDefaultsProvider) }, IsSingleton = true)]
    public class RemoteAssistancePreferenceProvider : PreferenceProviderBase, IPreferenceFactoryDefaultsProvider
    {
        private const string RemoteAssistanceFactoryDefaultPreferences = nameof(RemoteAssistanceFactoryDefaultPreferences);

        // Device choices and toggles persist per user, while camera-off and mute are
        // session-scoped; keys are matched case-sensitively by the default string comparer.
        private static readonly Dictionary<string, (StorageScope StorageScope, Type Type)> preferencesByElement = new()
        {
            { "RemoteAssistanceToggleEnabled", (StorageScope.User, typeof(bool)) },
            { "PreferredCameraName", (StorageScope.User, typeof(string)) },
            { "PreferredMicrophoneName", (StorageScope.User, typeof(string)) },
            { "RemoteAssistanceInstallationId", (StorageScope.User, typeof(string)) },
            { "VideoBackgroundBlurEnabled", (StorageScope.User, typeof(bool)) },
            { "IsCameraDisabled", (StorageScope.Session, typeof(bool)) },
            { "IsMicrophoneMuted", (StorageScope.Session, typeof(bool)) }
        };

        private readonly Lazy<IFactoryDefaultsConfigurationReader> factoryDefaultsConfigurationReader;

        [ImportingConstructor]
        public RemoteAssistancePreferenceProvider(Lazy<IFactoryDefaultsConfigurationReader> factoryDefaultsConfigurationReader, Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            this.Category = "RemoteAssistance";
            this.factoryDefaultsConfigurationReader = factoryDefaultsConfigurationReader;
        }

        public override object GetPreference(PreferencePath path, Type type)
        {
            // Lookup uses path.Element alone; for example "IsMicrophoneMuted" loads a bool from
            // session storage.
            if (!preferencesByElement.TryGetValue(path.Element, out var settings))
            {
                return base.GetPreference(path, type);
            }

            // The table's type decides the load, and the caller's type argument is not consulted
            // for known names.
            if (settings.Type == typeof(bool))
            {
                return this.PreferencePersister.LoadValue<bool>(path, settings.StorageScope);
            }

            if (settings.Type == typeof(string))
            {
                return this.PreferencePersister.LoadValue<string>(path, settings.StorageScope);
            }

            // Every current entry is bool or string, so this throws only if an entry with another
            // type is added.
            throw new Exception();
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            if (!preferencesByElement.TryGetValue(path.Element, out var settings))
            {
                base.SetPreference(path, value);
                return;
            }

            // The caller's T is saved as given, with only the scope taken from the table.
            this.PreferencePersister.SaveValue(path, value, settings.StorageScope);
        }

        public void LoadDefaultPreferences(IDictionary<string, object> factoryDefaults, IList<Type> extraTypes)
        {
            this.factoryDefaultsConfigurationReader.Value.LoadFactoryDefaults(RemoteAssistanceFactoryDefaultPreferences, factoryDefaults, extraTypes);
        }
    }
}
