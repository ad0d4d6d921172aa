/*
 * Keeps a factory default for each current setting and tracks whether any setting differs from its
 * default. After either load method fills the settings, the defaults are gathered from the
 * preference manager and the flag is recomputed. Each later SetPreference also recomputes the
 * flag. A reset writes every stored default back, then rebuilds the commands from the cached
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Preferences
{
    /// <summary>
    /// ResettablePreferencePanelViewModel manages the logic associated with displaying and updating settings in a set of user controls.
    /// </summary>
    public abstract class ResettablePreferencePanelViewModel : PreferencePanelViewModelBase, IResettable
    {
        /// <summary>
        /// Once set, a reset rebuilds from this configuration group and ignores any cached layout.
        /// </summary>
        private string cachedPreferenceGroupName;

        /// <summary>
        /// A reset uses this layout only when no group name is cached.
        /// </summary>
        private PreferenceLayout cachedPreferenceLayout;

        /// <summary>
        /// Gets the collection of factory default settings.
        /// </summary>
        protected Dictionary<PreferencePath, object> FactoryDefaultSettings { get; private set; }
        
        /// <summary>
        /// Gets the collection of preference settings that should be ignored in reset
        /// </summary>
        protected IList<PreferencePath> NotResettableSettings { get; private set; }

        protected ResettablePreferencePanelViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
            : base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
            this.FactoryDefaultSettings = new Dictionary<PreferencePath, object>();
            this.NotResettableSettings = new List<PreferencePath>();
        }

        /// <summary>
        /// Loads the preference commands from configuration file.
        /// </summary>
        /// <param name="preferenceGroupName">Name of the preference group.</param>
        protected override void LoadPreferenceCommandsFromConfigurationFile(string preferenceGroupName)
        {
            this.cachedPreferenceGroupName = preferenceGroupName;
            // The base load fills CurrentSettings, which GatherFactoryDefaults reads, so it must
            // run first.
            base.LoadPreferenceCommandsFromConfigurationFile(preferenceGroupName);            
            this.GatherFactoryDefaults();
        }

        /// <summary>
        /// Loads preference commands from layout containing preference elements.
        /// </summary>
        /// <param name="layout">The layout.</param>
        protected override void LoadPreferenceCommandsFromLayout(PreferenceLayout layout)
        {
            this.cachedPreferenceLayout = layout;
            base.LoadPreferenceCommandsFromLayout(layout);
            this.GatherFactoryDefaults();
        }

        /// <summary>
        /// This also fires for each value during a reset, so the flag follows every write.
        /// </summary>
        protected override void SetPreference(object choice, PreferencePath path)
        {
            base.SetPreference(choice, path);
            this.UpdateIsDifferentFromFactoryDefault();
        }

        #region IResettable 

        public virtual bool IsDifferentFromStartingValue { get; protected set; }

        public virtual void ResetToStartingValue()
        {
            this.Logger<ResettablePreferencePanelViewModel>().Warn("Attempting to reset preferences to their starting value, which has not been implemented yet.");
        }

        public virtual bool IsDifferentFromFactoryDefault { get; protected set; }

        public virtual void ResetToFactoryDefault()
        {
            foreach (var keyValue in this.FactoryDefaultSettings)
            {
                // The value is passed as dynamic, so the call is bound at run time using its
                // actual type.
                this.SetPreference((dynamic)keyValue.Value, keyValue.Key);
            }

            // The group name takes precedence when both sources are cached.
            if (this.cachedPreferenceGroupName != null)
            {
                this.CreatePreferenceCommandsFromConfigurationFile(this.cachedPreferenceGroupName);
            }
            else if (this.cachedPreferenceLayout != null)
            {
                this.CreatePreferenceCommandsFromLayout(this.cachedPreferenceLayout);
            }
        }
        #endregion

        private void GatherFactoryDefaults()
        {
            // Paths must be in NotResettableSettings before a load to be left out. Entries
            // gathered earlier are overwritten but never removed.
            foreach (var kvp in this.CurrentSettings.Where(x => !this.NotResettableSettings.Contains(x.Key)))
            {
                var pref = kvp.Key;
                // The default's type is taken from the current value, so an int 5 queries
                // GetPreferenceDefault(path, typeof(int)). A null current value stores null
                // without querying the manager.
                this.FactoryDefaultSettings[pref] = kvp.Value != null
                    ? this.PreferenceManager.GetPreferenceDefault(pref, kvp.Value.GetType())
                    : null;
            }

            this.UpdateIsDifferentFromFactoryDefault();
        }

        private void UpdateIsDifferentFromFactoryDefault()
        {
            // True as soon as any stored default is not equal to its current value; AreEqual is
            // bound at run time through dynamic.
            this.IsDifferentFromFactoryDefault = this.FactoryDefaultSettings
                .Any(c => !AreEqual(this.CurrentSettings[c.Key], (dynamic)c.Value));
        }
    }
}
