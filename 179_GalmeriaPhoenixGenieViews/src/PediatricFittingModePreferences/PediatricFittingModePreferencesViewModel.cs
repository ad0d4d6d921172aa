/*
 * Backs the pediatric fitting mode preference panel and loads its commands from the
 * "PediatricFittingMode" configuration section. It ties the allowed switch to a second "show panel
 * at least once" preference and reports whether the panel has content. When the panel closes with
 * changes, it reads the saved allowed setting. It then asks the clinical data manager to enter or
 * leave pediatric fitting mode for the active session.
 */
namespace Galmeria.Phoenix.GenieViews.PediatricFittingModePreferences;

using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.GenieViews.Preferences;

[Export(typeof(PediatricFittingModePreferencesViewModel), IsSingleton = false)]
public class PediatricFittingModePreferencesViewModel : PreferencePanelViewModelBase, IContentAware
{
    private readonly Lazy<IClinicalDataManager> clinicalDataManager;
    private bool isPediatricFittingModePreferenceAvailable;

    /// <summary>
    /// Starts with an empty handler so raising the event never needs a null check.
    /// </summary>
    public event EventHandler IsEnabledChanged = (_, _) => { };

    [ImportingConstructor]
    public PediatricFittingModePreferencesViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry) : base(viewModelSupport,
        preferenceManager, assemblyRegistry)
    {
        this.clinicalDataManager = clinicalDataManager;
    }

    public override void Initialize()
    {
        base.Initialize();

        // The availability condition is evaluated once, after base initialization, so
        // HasContentToShow does not follow later changes to it.
        isPediatricFittingModePreferenceAvailable = EvaluateCondition("IsPediatricFittingModePreferenceAvailable");
    }

    public bool IsEnabled => true;
    public bool HasContentToShow => isPediatricFittingModePreferenceAvailable;

    protected override void AddCommands()
    {
        base.AddCommands();
        // The section must be loaded first, because the indexer below expects an
        // "IsPediatricFittingModeAllowed" command that is a UICommand.
        LoadPreferenceCommandsFromConfigurationFile("PediatricFittingMode");
        
        ((UICommand)PreferenceCommands["IsPediatricFittingModeAllowed"])
            .RegisterAction(ToggleShowPediatricPanelAtLeastOnce);
    }

    protected override void RegisterConditions()
    {
        base.RegisterConditions();

        // Reads the command's checked state each time the condition is evaluated, not a saved
        // copy.
        RegisterCondition("Preferences.PediatricFittingMode.IsPediatricFittingModeAllowed", _ =>
        {
            return ((UICommand)PreferenceCommands["IsPediatricFittingModeAllowed"]).IsChecked;
        });
    }
    
    public override void CleanupAfterClosing()
    {
        base.CleanupAfterClosing();
        
        if (IsDirty)
        {
            dynamic curSettings = CurrentSettings[new PreferencePath
            {
                Category = "PediatricFittingMode",
                Context = "Standard",
                Element = "IsPediatricFittingModeAllowed"
            }];
            
            // The dynamic setting is converted to bool at run time. When it is true, pediatric
            // mode is entered only if the session already has a pediatric client. When it is
            // false, the session always exits the mode.
            if (curSettings)
            {
                if (clinicalDataManager.Value.GetPediatricClient(ActiveFittingSessionId) != null)
                {
                    clinicalDataManager.Value.TryToEnterPediatricFittingMode(this.ActiveFittingSessionId);
                }
            }
            else
            {
                clinicalDataManager.Value.ExitPediatricFittingMode(ActiveFittingSessionId);    
            }
        }
    }

    public override string HelpId => "Help.56_Preferences_Customise_software_paediatric_fitting_mode";

    private void ToggleShowPediatricPanelAtLeastOnce()
    {
        var path = PediatricFittingModePreferencePaths.ShowPediatricPanelAtLeastOncePath;
            
        // Copies the allowed command's checked state into the stored ShowPediatricPanelAtLeastOnce
        // preference and into that command. Checking allowed therefore also checks it, and
        // unchecking clears it.
        bool intendedCheckedInCommand = ((UICommand)PreferenceCommands["IsPediatricFittingModeAllowed"]).IsChecked;
        SetPreference(intendedCheckedInCommand, path);

        ((UICommand)PreferenceCommands["ShowPediatricPanelAtLeastOnce"]).IsChecked = intendedCheckedInCommand;
    }
}
