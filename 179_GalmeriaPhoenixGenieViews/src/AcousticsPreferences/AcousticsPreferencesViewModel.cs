/*
 * Builds the acoustics preferences panel from business-logic data. When commands are added, it
 * reads the fitting default preferences for the active session and turns each available tubing
 * into an option of one single-selection "DefaultTubing" element, then passes that layout to the
 * base loader. HasContentToShow reports whether that element produced any entries. IsEnabled
 * notifies both property-change listeners and IsEnabledChanged subscribers.
 */
using System;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AcousticsPreferences
{
    [Export(typeof(AcousticsPreferencesViewModel), IsSingleton = false)]
    public class AcousticsPreferencesViewModel : ResettablePreferencePanelViewModel, IContentAware
    {
        public event EventHandler IsEnabledChanged;

        private readonly Lazy<BusinessLogic.PreferenceManager.IPreferenceManager> blPreferenceManager;
        private bool isEnabled = true;

        [ImportingConstructor]
        public AcousticsPreferencesViewModel(IViewModelSupport viewModelSupport,
            Lazy<CommonUI.Preferences.IPreferenceManager> preferenceManager,
            Lazy<BusinessLogic.PreferenceManager.IPreferenceManager> blPreferenceManager,
            Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
            : base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
            // Kept lazy so the business-logic manager is only resolved when AddCommands first
            // reads Value.
            this.blPreferenceManager = blPreferenceManager;
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Only the fourth format argument ({3}) is used, so every other part of the key is
            // dropped.
            this.CommandLabelKeyFormat = "String.{3}"; // use default lablekeys without group prefix

            // Tubing options come from the defaults of the active fitting session, so the list can
            // differ between sessions.
            BusinessLogic.PreferenceManager.PreferenceData preferenceData = this.blPreferenceManager.Value.GetFittingDefaultPreferences(this.ActiveFittingSessionId);
            PreferenceLayout acoustics = new PreferenceLayout() { Category = "Acoustics" };

            PreferenceElement tubingElement = new PreferenceElement() { Id = "DefaultTubing", ElementType = "String", SelectionMode = System.Windows.Controls.SelectionMode.Single };

            foreach (string availableTubing in preferenceData.AvailableTubings)
            {
                // Each tubing string becomes both the option's Id and its only identifying data;
                // an empty AvailableTubings leaves the element with no options.
                tubingElement.Options.Add(new PreferenceOption { Id = availableTubing });
            }

            acoustics.Elements.Add(tubingElement);


            this.LoadPreferenceCommandsFromLayout(acoustics);
        }

        public override string HelpId
        {
            get { return "Help.51_MenuPreferences_FittingDefaults_Acoustics"; }
        }

        public bool HasContentToShow
        {
            // Assumes a command keyed "DefaultTubing" exists after AddCommands; with zero tubings
            // its Subcommands is empty and this returns false.
            get { return this.PreferenceCommands["DefaultTubing"].Subcommands.Count > 0; }
        }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            protected set
            {
                // The equality check means repeated assignments of the same value raise neither
                // notification.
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
    }
}
