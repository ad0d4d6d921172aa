using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
    /// <summary>
    /// Provides preferences specific to logging.
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class DataSettingsPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSettingsPreferenceProvider"/> class.
        /// </summary>
        /// <param name="preferencePersister">Provides access to preferred values stored in external repositories.</param>
        [ImportingConstructor]
        public DataSettingsPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "DataSettings";
            // The log level type is registered so the persister can save and load it, at machine
            // scope.
            PreferencePersister.RegisterType(typeof(LogLevel));
        }

        /// <inheritdoc/>
        public override object GetPreference(PreferencePath path, Type type)
        {
            if (path.Element == "LogLevel")
            {
                // The log level is kept per machine, so it applies to every user on that machine.
                return this.PreferencePersister.LoadValue<LogLevel>(path, StorageScope.Machine);
            }

            return base.GetPreference(path, type);
        }

        /// <inheritdoc/>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            if (path.Element == "LogLevel")
            {
                this.PreferencePersister.SaveValue(path, value, StorageScope.Machine);
                return;
            }

            base.SetPreference(path, value);
        }
    }
}
