/*
 * Registers the preferences dialog in "ModalDialogRegion" together with an "OpenPreferencePanel"
 * command that lets callers pick the panel it starts on. OpenPanel stores the requested key and
 * then runs the "MenuAndToolBar.EditPreferences" command; when the view factory creates the view
 * model, it hands the stored key over as InitialPanel and clears it.
 */
namespace Galmeria.Phoenix.GenieViews.Preferences
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration;

    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class PreferencesModule : Module
    {
        /// <summary>
        /// Handed to the next created view model, then reset to empty, so later openings without
        /// OpenPanel get an empty key.
        /// </summary>
        private string initialPanelKey = string.Empty;

        [ImportingConstructor]
        public PreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The toggle chooses only the view type; the name, region and key handoff are the same
            // in both branches.
            if (this.IsFeatureEnabled(FeatureToggles.FeatureName.MenuHomeRedesign))
            {
                this.RegisterViewFactory<PreferencesView, PreferencesViewModel>(
                    "PreferencesView",
                    "ModalDialogRegion",
                    vm =>
                    {
                        vm.InitialPanel = this.initialPanelKey;
                        this.initialPanelKey = string.Empty;
                    });
            }
            else
            {
                this.RegisterViewFactory<PreferencesOldView, PreferencesViewModel>(
                    "PreferencesView",
                    "ModalDialogRegion",
                    vm =>
                    {
                        vm.InitialPanel = this.initialPanelKey;
                        this.initialPanelKey = string.Empty;
                    });
            }

            var command = new UICommand<string>(this.OpenPanel) { Id = "OpenPreferencePanel" };
            this.RegisterCommand(command);
        }

        private void OpenPanel(string key)
        {
            this.initialPanelKey = key;

            var editPreferences = this.GetCommand("MenuAndToolBar.EditPreferences");
            // The null-conditional call skips execution when GetCommand yields null.
            editPreferences?.Execute(null);
        }
    }
}
