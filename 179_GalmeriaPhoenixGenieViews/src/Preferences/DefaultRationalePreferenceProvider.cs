/*
 * Keeps the DefaultRationale category's four string elements, Adult, AdultSPUP, Child and
 * Language, in client scope. Other elements are delegated to the base class.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class DefaultRationalePreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public DefaultRationalePreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "DefaultRationale";
        }


        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "Adult":
                case "AdultSPUP":
                case "Child":
                case "Language":
                    // All four are loaded as string whatever type is requested. The setter below
                    // lists the same four names, and both lists must stay equal so each saved
                    // value can be read back.
                    return PreferencePersister.LoadValue<string>(path, StorageScope.Client);

                default:
                    return base.GetPreference(path, type);
            }
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "Adult":
                case "AdultSPUP":
                case "Child":
                case "Language":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
