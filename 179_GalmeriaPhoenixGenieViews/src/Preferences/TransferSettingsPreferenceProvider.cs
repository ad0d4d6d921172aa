using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    /// <summary>
    /// Provider of the configuration backup preferences.
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class TransferSettingsPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransferSettingsPreferenceProvider"/> class.
        /// </summary>
        /// <param name="preferencePersister">The preference persister.</param>
        [ImportingConstructor]
        public TransferSettingsPreferenceProvider(Lazy<IPreferencePersister> preferencePersister) : base(preferencePersister)
        {
            // The category comes from TransferSettingsPreferencePaths, so the provider and the
            // path helpers cannot drift apart.
            Category = TransferSettingsPreferencePaths.CategoryName;
        }

        /// <summary>
        /// Retrieves the provided preference value.
        /// </summary>
        /// <param name="path">The name of the item whose value is being retrieved.</param>
        /// <param name="type">The type of the preference value being retrieved.</param>
        /// <returns>The preference value.</returns>
        /// <exception cref="System.ArgumentException">If the value being retrieved is not supported by this provider.</exception>
        public override object GetPreference(PreferencePath path, Type type)
        {
            // This is an ordinal string comparison on the element name. Only SuppressIntroduction
            // is handled here.
            if (Equals(path.Element, TransferSettingsPreferencePaths.SuppressIntroductionElementName))
            {
                // The flag is read as a bool from the transient scope.
                return PreferencePersister.LoadValue<bool>(path, StorageScope.Transient);
            }

            return base.GetPreference(path, type);
        }

        /// <summary>
        /// Sets a preference value into storage so that it can be retrieved in future.
        /// </summary>
        /// <typeparam name="T">The type of the preference being provided.</typeparam>
        /// <param name="path">The name of the preference being provided.</param>
        /// <param name="value">The value of the preference being provided.</param>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            if (Equals(path.Element, TransferSettingsPreferencePaths.SuppressIntroductionElementName))
            {
                // The flag is saved in the transient scope, matching the read in GetPreference.
                PreferencePersister.SaveValue(path, value, StorageScope.Transient);
            }
            else
            {
                base.SetPreference(path, value);
            }
        }
    }
}
