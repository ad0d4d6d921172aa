/*
 * Serves the ConfigurePediatrics category, keeping every known element in client scope and falling
 * back to the base class for others. The age boundaries are ints in months, five feature switches
 * are bools, and Beeps is a BeepsType, which BeepsTypeConverter can turn into a rule state.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class ConfigurePediatricsPreferenceProvider : PreferenceProviderBase
    {
        [ImportingConstructor]
        public ConfigurePediatricsPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "ConfigurePediatrics";
        }


        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "LowerAgeBoundaryInMonths":
                case "UpperAgeBoundaryInMonths":
                    // Both boundaries are read as int months; nothing here checks that the lower
                    // one is below the upper one or that either is non-negative.
                    return PreferencePersister.LoadValue<int>(path, StorageScope.Client);

                case "SpatialNoiseReduction":
                case "VolumeControl":
                case "ProgramSwitch":
                case "MuteFunction":
                case "VisualIndicators":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Client);

                case "Beeps":
                    return PreferencePersister.LoadValue<BeepsType>(path, StorageScope.Client);
                default:
                    return base.GetPreference(path, type);
            }
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "LowerAgeBoundaryInMonths":
                case "UpperAgeBoundaryInMonths":
                case "SpatialNoiseReduction":
                case "VolumeControl":
                case "ProgramSwitch":
                case "MuteFunction":
                case "Beeps":
                case "VisualIndicators":
                    // One save call covers all eight elements because they share client scope;
                    // each value is saved as whatever T the caller passes.
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
