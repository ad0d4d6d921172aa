/*
 * Holds the ClientList category's sort settings in client scope: SortMemberPath as a string and
 * SortDirectionAscending as a bool. All other elements are passed to the base class.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class ClientListPreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public ClientListPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "ClientList";
        }


        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "SortMemberPath":
                    // Each element's load type is fixed here regardless of the type argument, so a
                    // value saved through SetPreference must be of that type.
                    return PreferencePersister.LoadValue<string>(path, StorageScope.Client);

                case "SortDirectionAscending":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Client);

                default:
                    return base.GetPreference(path, type);
            }
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "SortMemberPath":
                // Both sort elements share one save path because they share client scope; T is not
                // checked against the type the getter expects.
                case "SortDirectionAscending":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
