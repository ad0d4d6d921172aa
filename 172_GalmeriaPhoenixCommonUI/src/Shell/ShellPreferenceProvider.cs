/*
 * Serves the "Shell" preference category and routes each element to a storage scope. Locale is
 * kept in the HCP scope, and Customer, Market and Style are kept in the LocalMachine scope. Any
 * other element goes to the base provider's default handling. Reads of the four named elements
 * load a string regardless of the requested type.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class ShellPreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public ShellPreferenceProvider(Lazy<IPreferencePersister> preferencePersister) : base(preferencePersister)
        {
            Category = "Shell";
        }

        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "Locale":
                    return PreferencePersister.LoadValue<string>(path, StorageScope.HCP);
                case "Customer":
                case "Market":
                case "Style":
                    return PreferencePersister.LoadValue<string>(path, StorageScope.LocalMachine);
                default:
                    return base.GetPreference(path, type);
            }
        }

        /// <summary>
        /// Uses the same element-to-scope mapping as GetPreference, so a value is read back from
        /// the scope it was written to.
        /// </summary>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "Locale":
                    PreferencePersister.SaveValue(path, value, StorageScope.HCP);
                    break;
                case "Customer":
                case "Market":
                case "Style":
                    PreferencePersister.SaveValue(path, value, StorageScope.LocalMachine);
                    break;
                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
