/*
 * Backs the tinnitus preference panel, which builds its preference layout in code rather than
 * loading it from a configuration file. AddCommands creates a "Tinnitus" layout with a
 * single-choice DefaultSound element and a DefaultSideCouplingState element. DefaultSound lists
 * the noise types available in the active session's fitting defaults, ordered by the sorting
 * service. DefaultSideCouplingState has true and false options. Initialize sets IsEnabled from the
 * "IsTinnitusEnabled" condition, and a change is announced both by PropertyChanged and by
 * IsEnabledChanged. HasContentToShow asks the tinnitus manager on every read.
 */
using System;
using System.Windows.Controls;
using Galmeria.Phoenix.BusinessLogic.PreferenceManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TinnitusPreferences
{
    [Export(typeof(TinnitusPreferencesViewModel), IsSingleton = false)]
    public class TinnitusPreferencesViewModel : ResettablePreferencePanelViewModel, IContentAware
    {
        /// <summary>
        /// The sorting context for the default noise preference.
        /// </summary>
        private const string DefaultSoundSortingContext = "Preferences.Tinnitus.DefaultSound";
        /// <summary>
        /// The business-logic preference manager, separate from the CommonUI one passed to the base
        /// class; it supplies the fitting default preferences.
        /// </summary>
        private readonly Lazy<Galmeria.Phoenix.BusinessLogic.PreferenceManager.IPreferenceManager> blPreferenceManager;
        private readonly Lazy<ITinnitusManager> tinnitusManager;
        private readonly Lazy<ISortingService> sortingService;
        /// <summary>
        /// Starts true, so if the condition in Initialize also yields true, no change notification
        /// is raised.
        /// </summary>
        private bool isEnabled = true;

        [ImportingConstructor]
        public TinnitusPreferencesViewModel(IViewModelSupport viewModelSupport,
                                            Lazy<Galmeria.Phoenix.CommonUI.Preferences.IPreferenceManager> preferenceManager,
                                            Lazy<Galmeria.Phoenix.BusinessLogic.PreferenceManager.IPreferenceManager> blPreferenceManager,
                                            Lazy<ITinnitusManager> tinnitusManager,
                                            Lazy<ISortingService> sortingService,
                                            Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
            : base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
            this.blPreferenceManager = blPreferenceManager;
            this.tinnitusManager = tinnitusManager;
            this.sortingService = sortingService;
        }

        public override void Initialize()
        {
            base.Initialize();

            this.IsEnabled = this.EvaluateCondition("IsTinnitusEnabled");
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            var layout = new PreferenceLayout()
            {
                Category = "Tinnitus"
            };

            var preference = new PreferenceElement()
            {
                Id = "DefaultSound",
                ElementType = "String",
                SelectionMode = System.Windows.Controls.SelectionMode.Single
            };

            // Queried for the active fitting session each time commands are added; an empty array
            // leaves DefaultSound with no options.
            string[] defaultPreferences = this.blPreferenceManager.Value.GetFittingDefaultPreferences(this.ActiveFittingSessionId).AvailableTinnitusNoiseTypes;
            // Options are added in the order the sorting service returns for this context, not in
            // the order the preferences give.
            var sortedTinnitusNoiseTypes = this.sortingService.Value.Sort(DefaultSoundSortingContext, defaultPreferences);

            foreach (string soundFile in sortedTinnitusNoiseTypes)
            {
                preference.Options.Add(new PreferenceOption { Id = soundFile });
            }

            layout.Elements.Add(preference);

            preference = new PreferenceElement()
            {
                Id = "DefaultSideCouplingState",
                ElementType = "Bool",
                SelectionMode = System.Windows.Controls.SelectionMode.Single
            };

            // bool.ToString gives "True" and "False", so those are the ids of the two options.
            preference.Options.Add(new PreferenceOption { Id = true.ToString() });
            preference.Options.Add(new PreferenceOption { Id = false.ToString() });

            layout.Elements.Add(preference);
            // Called only after both elements are added, so the layout is complete when commands
            // are loaded from it.
            this.LoadPreferenceCommandsFromLayout(layout);
        }

        public override string HelpId
        {
            get { return "Help.52_MenuPreferences_FittingDefaults_Tinnitus"; }
        }

        public bool HasContentToShow
        {
            get
            {
                return this.tinnitusManager.Value.DoesAnyInstrumentSupportTinnitus(this.ActiveFittingSessionId);
            }
        }

        public bool IsEnabled
        {
            get { return this.isEnabled; }
            protected set
            {
                // The guard means setting the same value again raises nothing. For example, going
                // from true to false raises PropertyChanged for IsEnabled and then
                // IsEnabledChanged once.
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    this.RaisePropertyChanged("IsEnabled");
                    if (this.IsEnabledChanged != null)
                    {
                        this.IsEnabledChanged(this, EventArgs.Empty);
                    }
                }
            }
        }


        public event EventHandler IsEnabledChanged;
    }
}
