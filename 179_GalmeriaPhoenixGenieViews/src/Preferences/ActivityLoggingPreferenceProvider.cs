/*
 * Routes the ActivityLogging category's six elements to the persister. UsageLog, UserId and
 * InstrumentErrorLog go to client scope, and ActivityLog, InstallationId and
 * LastLoggedInstalledVersion go to machine scope; unknown elements fall through to the base class.
 * The getter fixes each element's stored type as bool or string, while the setter saves whatever T
 * the caller passes, so callers must store the type the getter loads. Each element's scope appears
 * once in each switch, and the two must agree.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class ActivityLoggingPreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public ActivityLoggingPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "ActivityLogging";
        }


        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "UsageLog":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Client);

                case "ActivityLog":
                    // ActivityLog is the one bool here read from machine scope, and the setter
                    // below writes it to machine scope as well.
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Machine);

                case "UserId":
                    return PreferencePersister.LoadValue<string>(path, StorageScope.Client);

                case "InstrumentErrorLog":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Client);

                case "InstallationId":
                    return PreferencePersister.LoadValue<string>(path, StorageScope.Machine);

                case "LastLoggedInstalledVersion":
                    return PreferencePersister.LoadValue<string>(path, StorageScope.Machine);

                default:
                    return base.GetPreference(path, type);
            }
        }

        /// <summary>
        /// Mirrors GetPreference case by case, so adding an element means adding it to both
        /// switches with the same scope; otherwise reads and writes go to different scopes.
        /// </summary>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "UsageLog":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                case "ActivityLog":
                    PreferencePersister.SaveValue(path, value, StorageScope.Machine);
                    break;

                case "UserId":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                case "InstrumentErrorLog":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                case "InstallationId":
                    PreferencePersister.SaveValue(path, value, StorageScope.Machine);
                    break;

                case "LastLoggedInstalledVersion":
                    PreferencePersister.SaveValue(path, value, StorageScope.Machine);
                    break;

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
