/*
 * Reads and writes two fitting-grid flags, ShowCompressionRatio and ShowMPO, as bools in
 * user-session scope through the shared persister, and passes every other element to the base
 * provider.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class FittingGridPreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public FittingGridPreferenceProvider(Lazy<IPreferencePersister> preferencePersister) : base(preferencePersister)
        {
            Category = "FittingGrid";
        }

        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "ShowCompressionRatio":
                    // The requested type argument is ignored here, since both flags always load as
                    // bool.
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.UserSession);
                case "ShowMPO":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.UserSession);
                default:
                    return base.GetPreference(path, type);
            }
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "ShowCompressionRatio":
                    // This saves to the same UserSession scope that GetPreference reads from. If
                    // one side's scope changed without the other, reads would miss the saved
                    // value.
                    PreferencePersister.SaveValue(path, value, StorageScope.UserSession);
                    break;
                case "ShowMPO":
                    PreferencePersister.SaveValue(path, value, StorageScope.UserSession);
                    break;
                default:
                    // Unlisted elements fall through to the base provider, unchanged.
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
