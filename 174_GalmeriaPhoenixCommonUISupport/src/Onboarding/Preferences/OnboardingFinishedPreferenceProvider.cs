/*
 * Stores each onboarding's finished flag as a bool scoped to the machine user through the
 * preference persister. It serves the OnboardingFinished category, which must match the path
 * category that OnboardingService builds.
 */
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Onboarding.Preferences;

[Export(typeof(IPreferenceProvider), IsSingleton = true)]
public class OnboardingFinishedPreferenceProvider : PreferenceProviderBase
{
    public const string CategoryName = "OnboardingFinished";

    [ImportingConstructor]
    public OnboardingFinishedPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
        : base(preferencePersister)
    {
        Category = CategoryName;
        // Registers bool with the persister so that saving and loading the flag can work.
        PreferencePersister.RegisterType(typeof(bool));
    }

    public override object GetPreference(PreferencePath path, Type type)
    {
        // Ignores the requested type and always loads a bool.
        return PreferencePersister.LoadValue<bool>(path, StorageScope.MachineUser);
    }

    public override void SetPreference<T>(PreferencePath path, T value)
    {
        PreferencePersister.SaveValue(path, value, StorageScope.MachineUser);
    }
}
