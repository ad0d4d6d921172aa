using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
    /// <summary>
    /// Provides preferences specific to battery management.
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class BatteryPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryPreferenceProvider"/> class.
        /// </summary>
        /// <param name="preferencePersister">Provides access to preferred values stored in external repositories.</param>
        [ImportingConstructor]
        public BatteryPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "Batteries";
        }

        /// <inheritdoc/>
        public override object GetPreference(PreferencePath path, Type type)
        {
            if (path.Element == "batteryResetAvailable")
            {
                // When no value is stored, both sides default to false, so no reset is offered.
                return PreferencePersister.LoadValue<Sideable<bool>>(path, StorageScope.User) ?? new Sideable<bool>
                {
                    Left = false,
                    Right = false
                };
            }

            return base.GetPreference(path, type);
        }

        /// <inheritdoc/>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            if (path.Element == "batteryResetAvailable")
            {
                // The value is saved in user scope only. The base setter is skipped for this name.
                PreferencePersister.SaveValue(path, value, StorageScope.User);
                return;
            }

            base.SetPreference(path, value);
        }
    }
}
