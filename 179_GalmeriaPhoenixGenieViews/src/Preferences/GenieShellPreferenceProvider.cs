/*
 * Extends the shell preference provider so the SubNavigationPinned flag is stored per user rather
 * than by the base class. It also contributes that flag's factory default of true. Reads and
 * writes of any other shell element go to ShellPreferenceProvider untouched.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), typeof(IPreferenceFactoryDefaultsProvider), IsSingleton = true)]
    public class GenieShellPreferenceProvider : ShellPreferenceProvider, IPreferenceFactoryDefaultsProvider
    {
        /// <summary>
        /// This is matched exactly and case-sensitively against path.Element in both GetPreference
        /// and SetPreference.
        /// </summary>
        public const string SubNavigationPinned = "SubNavigationPinned";

        [ImportingConstructor]
        public GenieShellPreferenceProvider(Lazy<IPreferencePersister> preferencePersister) : base(preferencePersister)
        {
            Category = "Shell";
        }

        public override object GetPreference(PreferencePath path, Type type)
        {
            if (path.Element == SubNavigationPinned)
            {
                // The flag loads as bool from User scope, which is the same scope SetPreference
                // saves to.
                return PreferencePersister.LoadValue<bool>(path, StorageScope.User);
            }

            return base.GetPreference(path, type);
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            if (path.Element == SubNavigationPinned)
            {
                PreferencePersister.SaveValue(path, value, StorageScope.User);
                // Returning here keeps the base provider from also handling this element.
                return;
            }
            base.SetPreference(path, value);
        }

        public void LoadDefaultPreferences(IDictionary<String, Object> factoryDefaults, IList<Type> extraTypes)
        {
            // The key is a literal full path: the Shell category set in the constructor, the
            // Standard context and this element. extraTypes is not used.
            factoryDefaults["Shell.Standard.SubNavigationPinned"] = true;
        }
    }
}
