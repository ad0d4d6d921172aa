/*
 * Serves the DataLogging category, whose only own element, DataLog, is a bool read and written in
 * client scope; every other element goes to PreferenceProviderBase.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class DataLoggingPreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public DataLoggingPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "DataLogging";
        }


        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "DataLog":
                    // The type argument is ignored here: DataLog is always loaded as bool, so it
                    // must be saved as bool for the read to match.
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Client);

                default:
                    return base.GetPreference(path, type);
            }
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "DataLog":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
