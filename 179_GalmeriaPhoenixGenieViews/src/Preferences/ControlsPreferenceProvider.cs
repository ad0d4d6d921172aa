/*
 * Handles the Controls category: ShowSilencerControl as a bool and the two fitting band resolution
 * elements as ints, all in client scope. Other elements are passed to the base class.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class ControlsPreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public ControlsPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "Controls";
        }


        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "ShowSilencerControl":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Client);

                case "FittingBandsResolution3":
                case "FittingBandsResolutionReduced":
                    // Both resolution elements are loaded as plain ints, and no range is enforced
                    // when loading or saving them.
                    return PreferencePersister.LoadValue<int>(path, StorageScope.Client);

                default:
                    return base.GetPreference(path, type);
            }
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "ShowSilencerControl":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                // These cases save to the same client scope as ShowSilencerControl above, so
                // merging the two branches would not change behaviour.
                case "FittingBandsResolution3":
                case "FittingBandsResolutionReduced":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
