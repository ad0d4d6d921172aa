/*
 * Handles preferences in the Acoustics category: the DefaultTubing element is read and written as
 * a string in client scope, and every other element is passed to PreferenceProviderBase.
 * GetPreference and SetPreference must name the same scope for an element, or a value saved in one
 * scope would be looked for in another.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class AcousticsPreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public AcousticsPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "Acoustics";
        }


        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "DefaultTubing":
                    // The type argument is not consulted here; DefaultTubing is always loaded as a
                    // string.
                    return PreferencePersister.LoadValue<string>(path, StorageScope.Client);

                default:
                    return base.GetPreference(path, type);
            }
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "DefaultTubing":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
