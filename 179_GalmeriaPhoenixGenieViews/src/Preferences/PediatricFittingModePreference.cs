using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    /// <summary>
    /// Provider of the pediatric fitting mode preferences.
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class PediatricFittingModePreference : PreferenceProviderBase
    {
        /// <summary>
        /// The same category text is repeated in PediatricFittingModePreferencePaths. Both must
        /// stay equal for those paths to reach this provider.
        /// </summary>
        private const string CategoryName = "PediatricFittingMode";

        /// <summary>
        /// Initializes a new instance of the <see cref="PediatricFittingModePreference" /> class.
        /// </summary>
        /// <param name="preferencePersister">The preference persister.</param>
        [ImportingConstructor]
        public PediatricFittingModePreference(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = CategoryName;
        }
        
        /// <summary>
        /// A new path object is returned on each access, so callers never share one instance.
        /// </summary>
        public static PreferencePath UseNewSettings => new PreferencePath { Category = CategoryName, Element = "UseNewSettings" };

        /// <summary>
        /// Used to retrieve a preference value from the storage
        /// </summary>
        /// <param name="path">The preference path to retrieve.</param>
        /// <param name="type">The type of the preference that is being requested.</param>
        /// <returns>The preference retrieved from the persisted storage.</returns>
        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "IsPediatricFittingModeAllowed":
                case "ShowPediatricPanelAtLeastOnce":
                    // Both flags are kept in the transient scope.
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Transient);
                case "UseNewSettings":
                    // UseNewSettings alone is kept in the global scope. The setter below must use
                    // the same scope.
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Global);
                default:
                    return base.GetPreference(path, type);
            }
        }


        /// <summary>
        /// Used to set a preference value in the local storage
        /// </summary>
        /// <typeparam name="T">The type of the preference value being set.</typeparam>
        /// <param name="path">The path of the preference being set.</param>
        /// <param name="value">The preference value being set.</param>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            // The scopes chosen here mirror GetPreference element by element.
            switch (path.Element)
            {
                case "IsPediatricFittingModeAllowed":
                case "ShowPediatricPanelAtLeastOnce":
                    PreferencePersister.SaveValue(path, value, StorageScope.Transient);
                    break;
                case "UseNewSettings":
                    PreferencePersister.SaveValue(path, value, StorageScope.Global);
                    break;
                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
