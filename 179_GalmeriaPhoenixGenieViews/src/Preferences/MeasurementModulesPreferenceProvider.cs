using System;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    /// <summary>
    /// Provides preferences for external Measurement Modules (e.g. Verifit RemLink, InSituProbeGuide).
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class MeasurementModulesPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// ID of Verifit module used in constants below.
        /// </summary>
        public const string VerifitModuleId = "VerifitLink";

        /// <summary>
        /// Category for preference values related to external measurement modules.
        /// </summary>
        public const string CategoryName = "MeasurementModules";

        /// REM procedure preference value element name.
        public const string RemProcedure = "AutoFitRemProcedure";

        /// <summary>
        /// Preference value element name for external REM modules.
        /// </summary>
        public const string Modules = "AutoFitModules";

        /// <summary>
        /// Preference value element name.
        /// </summary>
        public const string StartupRem = "AutoFitStartupRem";

        /// <summary>
        /// Preference value element name.
        /// </summary>
        public const string InputLevels = "AutoFitInputLevels";

        /// <summary>
        /// Preference value element name.
        /// </summary>
        public const string SoftInputLevel = "RemSoftInputLevel";

        /// <summary>
        /// Preference value element name.
        /// </summary>
        public const string LoudInputLevel = "RemLoudInputLevel";

        /// <summary>
        /// Preference value element name for the maximum allowed SPL output setting.
        /// </summary>
        public const string MaxSPL = "MaxSPL";

        /// <summary>
        /// Preference value element name for the Verifit IP address type.
        /// </summary>
        public const string VerifitAddressType = "VerifitAddressType";

        /// <summary>
        /// Preference value element name for the external REM module autostart.
        /// </summary>
        public const string ExternalRemModuleAutostart = "ExternalRemModuleAutostart";

        /// <summary>
        /// Preference value element name for the keep minimized probe guide.
        /// </summary>
        public const string KeepMinimizedProbeGuide = "KeepMinimizedProbeGuide";

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementModulesPreferenceProvider" /> class.
        /// </summary>
        /// <param name="preferencePersister">The preference persister.</param>
        [ImportingConstructor]
        public MeasurementModulesPreferenceProvider(Lazy<IPreferencePersister> preferencePersister) : base(preferencePersister)
        {
            // CategoryName is public, so other code can build paths in this category from the same
            // constant.
            Category = CategoryName;
            // These types are registered with the persister because they are stored here: int
            // arrays for the input levels, and the two enums for the REM procedure and the Verifit
            // address type.
            PreferencePersister.RegisterType(typeof(int[]));
            PreferencePersister.RegisterType(typeof(RemProcedure));
            PreferencePersister.RegisterType(typeof(NetworkAddressType));
        }

        /// <summary>
        /// Retrieves the provided preference value.
        /// </summary>
        /// <param name="path">The name of the item whose value is being retrieved.</param>
        /// <param name="type">The type of the preference value being retrieved.</param>
        /// <returns>
        /// The preference value.
        /// </returns>
        /// <exception cref="System.ArgumentException">If the value being retrieved is not supported by this provider.</exception>
        public override object GetPreference(PreferencePath path, Type type)
        {
            // Each element is tied to one stored type. Reading an element with a different type
            // than the one it was saved with depends on how the persister converts values.
            switch (path.Element)
            {
                // All measurement module values live in the transient scope.
                case RemProcedure:
                    return PreferencePersister.LoadValue<RemProcedure>(path, StorageScope.Transient);
                case Modules:
                    return PreferencePersister.LoadValue<string>(path, StorageScope.Transient);
                case StartupRem:
                    return PreferencePersister.LoadValue<StartupRem>(path, StorageScope.Transient);
                case InputLevels:
                    // The input levels are stored as a whole int array. The soft and loud levels
                    // are stored as separate int values.
                    return PreferencePersister.LoadValue<int[]>(path, StorageScope.Transient);
                case SoftInputLevel:
                    return PreferencePersister.LoadValue<int>(path, StorageScope.Transient);
                case LoudInputLevel:
                    return PreferencePersister.LoadValue<int>(path, StorageScope.Transient);
                case MaxSPL:
                    return PreferencePersister.LoadValue<int>(path, StorageScope.Transient);
                case VerifitAddressType:
                    return PreferencePersister.LoadValue<NetworkAddressType>(path, StorageScope.Transient);
                case ExternalRemModuleAutostart:
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Transient);
                case KeepMinimizedProbeGuide:
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Transient);
                default:
                    // Elements not listed above are left to the base provider.
                    return base.GetPreference(path, type);
            }
        }

        /// <summary>
        /// Sets a preference value into storage so that it can be retrieved in future.
        /// </summary>
        /// <typeparam name="T">The type of the preference being provided.</typeparam>
        /// <param name="path">The name of the preference being provided.</param>
        /// <param name="value">The value of the preference being provided.</param>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            // This case list has to match the elements handled in GetPreference. An element saved
            // here but not read there would be looked up through the base provider instead.
            switch (path.Element)
            {
                case RemProcedure:
                case Modules:
                case StartupRem:
                case SoftInputLevel:
                case LoudInputLevel:
                case InputLevels:
                case VerifitAddressType:
                case MaxSPL:
                case ExternalRemModuleAutostart:
                case KeepMinimizedProbeGuide:
                    // The value is saved as given, with no range check on levels or MaxSPL.
                    PreferencePersister.SaveValue(path, value, StorageScope.Transient);
                    break;
                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
