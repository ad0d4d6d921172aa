/*
 * Stores the two suppress flags of the APTP disclaimer dialog under one category, keeping one flag
 * in local storage and the other in remote storage. GetPreference loads a bool for each known
 * name, and SetPreference saves it to the matching scope. Any other element is handed to the base
 * provider. The export registers one shared instance as an IPreferenceProvider.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
    /// <summary>
    /// Provides preferences specific to disclaimer application basic tuning program.
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class DisclaimerAPTPPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Element names matched in both GetPreference and SetPreference. The AppLifetime flag
        /// lives in local scope.
        /// </summary>
        public const string SuppressDisclaimerDialogAPTPAppLifetime = "SuppressDisclaimerDialogAPTPAppLifetime";
        /// <summary>
        /// The stored key ends in "APTPHcp", unlike this constant's name, so callers must use the
        /// constant rather than the name. Stored in remote scope.
        /// </summary>
        public const string SuppressDisclaimerDialogAptpHcp = "SuppressDisclaimerDialogAPTPHcp";
        /// <summary>
        /// Also used as the Category, grouping both flags under this name.
        /// </summary>
        public const string DisclaimerAPTP = "DisclaimerAPTP";

        /// <summary>
        /// Initializes a new instance of the <see cref="DisclaimerAPTPPreferenceProvider"/> class.
        /// </summary>
        /// <param name="preferencePersister">Provides access to preferred values stored in external repositories.</param>
        [ImportingConstructor]
        public DisclaimerAPTPPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = DisclaimerAPTP;
        }

        /// <inheritdoc/>
        public override object GetPreference(PreferencePath path, Type type)
        {
            // Known names return the bool loaded from their scope. Other elements fall through to
            // the base provider.
            switch (path.Element)
            {
                case SuppressDisclaimerDialogAPTPAppLifetime:
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Local);
                case SuppressDisclaimerDialogAptpHcp:
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Remote);
                default:
                    return base.GetPreference(path, type);
            }
        }

        /// <inheritdoc/>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            // Known names are written only to their own scope and never reach base.SetPreference.
            // Only unknown elements go to the base.
            switch (path.Element)
            {
                case SuppressDisclaimerDialogAPTPAppLifetime:
                    PreferencePersister.SaveValue(path, value, StorageScope.Local);
                    break;
                case SuppressDisclaimerDialogAptpHcp:
                    PreferencePersister.SaveValue(path, value, StorageScope.Remote);
                    break;
                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
