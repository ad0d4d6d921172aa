using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    using System;

    /// <summary>
    /// Provider of the password protection preferences.
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class PasswordPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordPreferenceProvider"/> class.
        /// </summary>
        /// <param name="preferencePersister">The preference persister.</param>
        [ImportingConstructor]
        public PasswordPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            // Password protection values are split across three scopes: transient, system and
            // user.
            Category = "Password";
            // The int type is registered here for the protection status and the default duration.
            PreferencePersister.RegisterType(typeof(int));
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
                case "Password":
                    {
                        // The password is kept as a plain string in the transient scope.
                        return PreferencePersister.LoadValue<string>(path, StorageScope.Transient);
                    }

                case "ProtectionStatus":
                    {
                        return PreferencePersister.LoadValue<int>(path, StorageScope.Transient);
                    }

                case "DefaultDuration":
                    {
                        // The default duration comes from the system scope, so it is shared rather
                        // than set per user.
                        return PreferencePersister.LoadValue<int>(path, StorageScope.System);
                    }

                case "ProtectionDueDate":
                    {
                        // The due date is kept per user and wrapped in Sideable. The setter must
                        // therefore be given a Sideable<DateTime> for the same element.
                        return PreferencePersister.LoadValue<Sideable<DateTime>>(path, StorageScope.User);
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
            // Each element must be saved to the same scope it is read from in GetPreference, or a
            // saved value would not be found on reload.
            switch (path.Element)
            {
                case "Password":
                case "ProtectionStatus":
                    {
                        PreferencePersister.SaveValue(path, value, StorageScope.Transient);
                        break;
                    }

                case "DefaultDuration":
                    {
                        PreferencePersister.SaveValue(path, value, StorageScope.System);
                        break;
                    }

                case "ProtectionDueDate":
                    {
                        PreferencePersister.SaveValue(path, value, StorageScope.User);
                        break;
                    }

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
