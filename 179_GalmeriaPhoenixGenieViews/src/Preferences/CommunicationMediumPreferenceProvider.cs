/*
 * Provides the CommunicationMedium category and its factory defaults, and is exported under both
 * IPreferenceProvider and IPreferenceFactoryDefaultsProvider. The medium data elements and two
 * first-run flags live in machine scope, AutoDetect lives in client scope, and anything else goes
 * to the base class. The constructor registers the medium data types with the persister before any
 * load or save can be made through this instance.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    [Export(typeof(IPreferenceFactoryDefaultsProvider), IsSingleton = true)]
    public class CommunicationMediumPreferenceProvider : PreferenceProviderBase, IPreferenceFactoryDefaultsProvider
    {
        [ImportingConstructor]
        public CommunicationMediumPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "CommunicationMedium";

            // Both the single type and its array type are registered, because SelectedMedium loads
            // one CommunicationMediumData and AvailableMediums loads an array.
            PreferencePersister.RegisterType(typeof(CommunicationMediumData));
            PreferencePersister.RegisterType(typeof(CommunicationMediumData[]));
        }


        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "SelectedMedium":
                    return PreferencePersister.LoadValue<CommunicationMediumData>(path, StorageScope.Machine);

                case "AvailableMediums":
                    return PreferencePersister.LoadValue<CommunicationMediumData[]>(path, StorageScope.Machine);

                case "SuppressFirmwareUpgradeDialog":
                case "QuickScanFirstRunDone":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Machine);

                // AutoDetect is the only element of this category kept in client scope, and the
                // setter keeps it there too.
                case "AutoDetect":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.Client);

                default:
                    return base.GetPreference(path, type);
            }
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "SelectedMedium":
                case "AvailableMediums":
                case "SuppressFirmwareUpgradeDialog":
                case "QuickScanFirstRunDone":
                    PreferencePersister.SaveValue(path, value, StorageScope.Machine);
                    break;

                case "AutoDetect":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }

        public void LoadDefaultPreferences(IDictionary<string, object> factoryDefaults, IList<Type> extraTypes)
        {
            // The key is built from the category, a Standard segment and the element name.
            // Assigning through the indexer replaces any default already stored under that key,
            // and the default for AvailableMediums is an empty array rather than null.
            factoryDefaults["CommunicationMedium.Standard.AvailableMediums"] = new CommunicationMediumData[0];
        }
    }
}
