/*
 * Preference provider for the SuppressDialog category that stores every value as a bool in
 * machine-and-user scope through the shared persister.
 */
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using System;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class SuppressDialogPreferenceProvider : PreferenceProviderBase
    {
        public const string CategoryName = "SuppressDialog";

        [ImportingConstructor]
        public SuppressDialogPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = CategoryName;
            // Registers bool with the persister so it can store these values.
            this.PreferencePersister.RegisterType(typeof(bool));
        }

        public override object GetPreference(PreferencePath path, Type type)
        {
            // The requested type is ignored, and a bool is returned.
            return PreferencePersister.LoadValue<bool>(path, StorageScope.MachineAndUser);
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            PreferencePersister.SaveValue(path, value, StorageScope.MachineAndUser);
        }
    }
}
