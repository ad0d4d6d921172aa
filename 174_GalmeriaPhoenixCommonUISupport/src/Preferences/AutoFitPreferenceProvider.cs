using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
    /// <summary>
    /// Provides preferences specific to AutoFit functionality.
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class AutoFitPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Category names.
        /// </summary>
        public const string CategoryName = "AutoFitPreferences";

        /// <summary>
        /// Name of the MeasurementMethod preference.
        /// </summary>
        public const string MeasurementMethod = "MeasurementMethod";

        /// <summary>
        /// Name of the IsManualTabSelected preference.
        /// </summary>
        public const string IsManualTabSelected = "IsManualTabSelected";

        /// <summary>
        /// Name of the IsManualMeasurmentValid preference.
        /// </summary>
        public const string IsManualMeasurmentValid = "IsManualMeasurmentValid";

        /// <summary>
        /// Name of the FinishStepManualMeasurmentSelectionLeft preference.
        /// </summary>
        public const string FinishStepManualMeasurmentSelectionLeft = "FinishStepManualMeasurmentSelectionLeft";

        /// <summary>
        /// Name of the FinishStepManualMeasurmentSelectionRight preference.
        /// </summary>
        public const string FinishStepManualMeasurmentSelectionRight = "FinishStepManualMeasurmentSelectionRight";

        /// <summary>
        /// Name of the DiscardAutoFitMeasurementLeft preference.
        /// </summary>
        public const string DiscardAutoFitMeasurementLeft = "DiscardAutoFitMeasurementLeft";

        /// <summary>
        /// Name of the DiscardAutoFitMeasurementRight preference.
        /// </summary>
        public const string DiscardAutoFitMeasurementRight = "DiscardAutoFitMeasurementRight";

        /// <summary>
        /// Name of the InputLevelsPrint preference.
        /// </summary>
        public const string InputLevelsPrint = "InputLevelsPrint";


        /// <summary>
        ///  Initializes a new instance of the <see cref="AutoFitPreferenceProvider"/> class.
        /// </summary>
        /// <param name="preferencePersister">Provides access to preferred values stored in external repositories.</param>
        [ImportingConstructor]
        public AutoFitPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            // Persisted int arrays and measurement methods must be registered with the persister
            // before they can be loaded or saved.
            Category = CategoryName;
            PreferencePersister.RegisterType(typeof(int[]));
            PreferencePersister.RegisterType(typeof(MeasurementMethod));
        }

        /// <inheritdoc/>
        public override object GetPreference(PreferencePath path, Type type)
        {
            // Manual-measurement flags and print levels are kept per machine in local storage. The
            // measurement method is stored remotely.
            switch (path.Element)
            {
                case IsManualTabSelected:
                case IsManualMeasurmentValid:
                case FinishStepManualMeasurmentSelectionLeft:
                case FinishStepManualMeasurmentSelectionRight:
                case DiscardAutoFitMeasurementLeft:
                case DiscardAutoFitMeasurementRight:
                    // All six names are read as bool from local storage, whatever type the caller
                    // passes.
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Local);
                case InputLevelsPrint:
                    return PreferencePersister.LoadValue<int[]>(path, StorageScope.Local);
                case MeasurementMethod:
                    return PreferencePersister.LoadValue<MeasurementMethod>(path, StorageScope.Remote);
                default:
                    return base.GetPreference(path, type);
            }
        }

        /// <inheritdoc/>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case IsManualTabSelected:
                case IsManualMeasurmentValid:
                case FinishStepManualMeasurmentSelectionLeft:
                case FinishStepManualMeasurmentSelectionRight:
                case DiscardAutoFitMeasurementLeft:
                case DiscardAutoFitMeasurementRight:
                case InputLevelsPrint:
                    PreferencePersister.SaveValue(path, value, StorageScope.Local);
                    break;
                case MeasurementMethod:
                    PreferencePersister.SaveValue(path, value, StorageScope.Remote);
                    break;
                default:
                    break;
            }

            // The base setter is also called for handled names, so it sees every change, including
            // ones already saved here.
            base.SetPreference(path, value);
        }
    }
}
