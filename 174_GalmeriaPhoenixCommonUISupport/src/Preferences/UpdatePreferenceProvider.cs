using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using System;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class UpdatePreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public UpdatePreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(
                  preferencePersister)
        {
            // Category routing in PreferenceManager depends on this exact string.
            Category = "Update";
            this.PreferencePersister.RegisterType(typeof(UpdateMode));
        }

        public override object GetPreference(PreferencePath path, Type type)
        {
            // Only this element is handled locally; every other path falls through to the base
            // provider.
            if (path.Element == "PreferredUpdateMode")
            {
                // All preferences defined in this module are local to this CommonUI manager, so only load 
                // this value from here, but not from business logic.
                return PreferencePersister.LoadValue<UpdateMode>(path, StorageScope.MachineAndRole);
            }

            return base.GetPreference(path, type);
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            if (path.Element == "PreferredUpdateMode")
            {
                // All preferences defined in this module are local to this CommonUI manager, so only save 
                // this value here, but not to business logic.
                PreferencePersister.SaveValue(path, value, StorageScope.MachineAndRole);
            }
            else
            {
                // Other elements in the Update category follow the base provider's default
                // storage.
                base.SetPreference(path, value);
            }
        }
    }
}
