/*
 * Serves the CallControl category: PushButtonContext is loaded as a PushButtonUseCase and saved in
 * session scope, and every other element goes to PreferenceProviderBase. Session is the only scope
 * this provider uses. The getter and setter must both keep naming it for this element, or a saved
 * value cannot be read back.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class CallControlPreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public CallControlPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "CallControl";
        }


        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "PushButtonContext":
                    // The requested type is ignored, and the stored value is always loaded as
                    // PushButtonUseCase.
                    return PreferencePersister.LoadValue<PushButtonUseCase>(path, StorageScope.Session);

                default:
                    return base.GetPreference(path, type);
            }
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "PushButtonContext":
                    PreferencePersister.SaveValue(path, value, StorageScope.Session);
                    break;

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
