/*
 * Stores the two suppress flags of the improved measurement accuracy disclaimer dialog under one
 * category. The AppLifetime flag is kept in local storage and the Hcp flag in remote storage.
 * GetPreference loads a bool from the scope that matches the element name, and SetPreference saves
 * to the same scope. Elements it does not know are passed to the base provider. The export makes
 * one shared instance available as an IPreferenceProvider.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
    /// <summary>
    /// Provides preferences specific to disclaimer application improved measurement accuracy.
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class DisclaimerImprovedMeasurementAccuracyPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Stored in local scope. The same constant is used as the key for both reading and
        /// writing.
        /// </summary>
        public const string SuppressDisclaimerDialogImprovedMeasurementAccuracyAppLifetime =
            "SuppressDisclaimerDialogImprovedMeasurementAccuracyAppLifetime";

        /// <summary>
        /// Stored in remote scope. The same constant is used as the key for both reading and
        /// writing.
        /// </summary>
        public const string SuppressDisclaimerDialogImprovedMeasurementAccuracyHcp =
            "SuppressDisclaimerDialogImprovedMeasurementAccuracyHcp";

        /// <summary>
        /// Used as the Category that groups both flags.
        /// </summary>
        public const string DisclaimerImprovedMeasurementAccuracy = "DisclaimerImprovedMeasurementAccuracy";

        /// <summary>
        /// Initializes a new instance of the <see cref="DisclaimerImprovedMeasurementAccuracyPreferenceProvider"/> class.
        /// </summary>
        /// <param name="preferencePersister">Provides access to preferred values stored in external repositories.</param>
        [ImportingConstructor]
        public DisclaimerImprovedMeasurementAccuracyPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = DisclaimerImprovedMeasurementAccuracy;
        }

        /// <inheritdoc/>
        public override object GetPreference(PreferencePath path, Type type)
        {
            // Each known name loads a bool from its own scope. Any other element is answered by
            // the base provider.
            switch (path.Element)
            {
                case SuppressDisclaimerDialogImprovedMeasurementAccuracyAppLifetime:
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Local);

                case SuppressDisclaimerDialogImprovedMeasurementAccuracyHcp:
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Remote);

                default:
                    return base.GetPreference(path, type);
            }
        }

        /// <inheritdoc/>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            // The scopes here must match those in GetPreference, or a saved flag would not be read
            // back. Unknown elements are the only ones passed to base.SetPreference.
            switch (path.Element)
            {
                case SuppressDisclaimerDialogImprovedMeasurementAccuracyAppLifetime:
                    PreferencePersister.SaveValue(path, value, StorageScope.Local);
                    break;
                case SuppressDisclaimerDialogImprovedMeasurementAccuracyHcp:
                    PreferencePersister.SaveValue(path, value, StorageScope.Remote);
                    break;
                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
