/*
 * Routes the four in-situ audiometry elements to the preference persister at site scope and passes
 * every other element to the base provider. On reads, each of the four elements is loaded as a
 * fixed type (HtlStartLevel, ArrowKeyConfig, bool, StoreValueMode), and the type argument is
 * ignored. Saves write the value as given, so it should be the same type the read side expects.
 * The element constants are public so that InSituAudiometryPreferencePaths can build matching
 * paths.
 */
using System;

using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;

namespace Galmeria.Phoenix.GenieViews.Preferences;

[Export(typeof(IPreferenceProvider), IsSingleton = true)]
public class InSituAudiometryPreferenceProvider : PreferenceProviderBase
{
    public const string HtlStartLevelElement = "HTLStartLevel";
    public const string ArrowKeyConfigurationElement = "ArrowKeyConfiguration";
    public const string AskForConnectElement = "AskForConnect";
    public const string StoreValueModeElement = "StoreValueMode";
    public const string InSituAudiometryCategory = "InSituAudiometry";

    [ImportingConstructor]
    public InSituAudiometryPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
        : base(preferencePersister) => Category = InSituAudiometryCategory;

    /// <summary>
    /// The switch expression compares against the constant element names; an element that matches
    /// none of them is resolved by base.GetPreference with the caller's type.
    /// </summary>
    public override object GetPreference(PreferencePath path, Type type) =>
        path.Element switch
        {
            HtlStartLevelElement => PreferencePersister.LoadValue<HtlStartLevel>(path, StorageScope.Site),
            ArrowKeyConfigurationElement => PreferencePersister.LoadValue<ArrowKeyConfig>(path, StorageScope.Site),
            AskForConnectElement => PreferencePersister.LoadValue<bool>(path, StorageScope.Site),
            StoreValueModeElement => PreferencePersister.LoadValue<StoreValueMode>(path, StorageScope.Site),
            _ => base.GetPreference(path, type)
        };

    public override void SetPreference<T>(PreferencePath path, T value)
    {
        // These are the same four elements handled in GetPreference, so every value saved here is
        // read back from site scope.
        if (path.Element is HtlStartLevelElement or
            ArrowKeyConfigurationElement or
            AskForConnectElement or
            StoreValueModeElement)
        {
            PreferencePersister.SaveValue(path, value, StorageScope.Site);
        }
        else
        {
            base.SetPreference(path, value);
        }
    }
}
