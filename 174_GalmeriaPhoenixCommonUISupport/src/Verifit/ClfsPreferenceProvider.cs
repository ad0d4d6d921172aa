using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Rationale = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Rationale; // the device's rationale (Key, LocalizedName) the Verifit configuration takes; 200 also has a Rationale
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit
{
    /// <summary>
    /// Preference provider for the Verifit Client Fitting System.
    /// </summary>
    [Export(typeof(IPreferenceProvider),IsSingleton = true)]
    public class ClfsPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Name of the preference category
        /// </summary>
        public const string CategoryName = "Clfs";

        /// <summary>
        /// The key for <see cref="ClfsManager.DeviceAddress"/>.
        /// </summary>
        public const string DeviceAddress = "DeviceAddress";

        /// <summary>
        /// The key for <see cref="ClfsManager.DeviceHostname"/>.
        /// </summary>
        public const string DeviceHostname = "DeviceHostname";

        /// <summary>
        /// The key for <see cref="ClfsManager.MeasurementMethod"/>
        /// </summary>
        public const string MeasurementMethod = "MeasurementMethod";

        /// <summary>
        /// The key for <see cref="ClfsManager.Rationale"/>
        /// </summary>
        public const string Rationale = "Rationale";

        /// <summary>
        /// The key for <see cref="ClfsManager.Stimulus"/>
        /// </summary>
        public const string Stimulus = "Stimulus";

        /// <summary>
        /// The key for <see cref="ClfsManager.AvailableMeasurementTypes"/>
        /// </summary>
        public const string AvailableMeasurementType = "AvailableMeasurementType";

        /// <summary>
        /// Initializes a new instance of the <see cref="ClfsPreferenceProvider"/> class
        /// </summary>
        /// <param name="preferencePersister"></param>
        [ImportingConstructor]
        public ClfsPreferenceProvider(Lazy<IPreferencePersister> preferencePersister) : base(preferencePersister)
        {
            // Every path this provider answers lives under the "Clfs" category.
            Category = CategoryName;
            // The persister must know these types before it can load or save them; string is not
            // registered here.
            RegisterTypes(new[]
            {
                typeof(MeasurementMethod?),
                typeof(Rationale),
                typeof(Stimulus)
            });
        }

        private void RegisterTypes(Type[] types)
        {
            foreach (var type in types)
            {
                PreferencePersister.RegisterType(type);
            }
        }

        /// <inheritdoc />
        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case DeviceAddress:
                case DeviceHostname:
                    // Address and hostname share one case and are stored per user and machine, so
                    // each workstation keeps its own device settings.
                    return PreferencePersister.LoadValue<string>(path, StorageScope.UserMachine);
                case MeasurementMethod:
                    // MeasurementMethod is loaded as nullable, so a missing value comes back as
                    // null rather than a default enum member.
                    return PreferencePersister.LoadValue<MeasurementMethod?>(path, StorageScope.UserMachine);
                case Rationale:
                    return PreferencePersister.LoadValue<Rationale>(path, StorageScope.UserMachine);
                case Stimulus:
                    return PreferencePersister.LoadValue<Stimulus>(path, StorageScope.UserMachine);
                // Any other key, such as AvailableMeasurementType, falls back to the base
                // provider.
                default:
                    return base.GetPreference(path, type);
            }
        }

        /// <inheritdoc />
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case DeviceAddress:
                case DeviceHostname:
                // Every key that GetPreference reads with user-and-machine scope is saved with the
                // same scope; adding a key to only one of the two methods would save and load it
                // in different places.
                case MeasurementMethod:
                case Rationale:
                case Stimulus:
                    PreferencePersister.SaveValue(path, value, StorageScope.UserMachine);
                    break;
                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
