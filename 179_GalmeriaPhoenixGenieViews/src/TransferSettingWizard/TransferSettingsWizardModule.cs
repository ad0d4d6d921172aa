/*
 * Registers the transfer settings wizard as a modal dialog under two view names, using a feature
 * toggle to pick the new or the old wizard view. Both names map to the same view model type. The
 * initializer passed with each registration records which entry point opened the wizard.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.TransferSettingWizard;

/// <summary>The transfer settings wizard module.</summary>
[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class TransferSettingsWizardModule : Module
{
    public static readonly string[] ConfigurationFileNames = ["TransferSettingsEngineConfigurationGenieShared", "TransferSettingsEngineConfigurationShared"];

    /// <summary>Initializes a new instance of the <see cref="TransferSettingsWizardModule" /> class.</summary>
    /// <param name="moduleSupport">The module support.</param>
    [ImportingConstructor]
    public TransferSettingsWizardModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    /// <inheritdoc />
    public override void Initialize()
    {
        // With the toggle on, TransferSettingsWizardView is registered; otherwise
        // TransferSettingsWizardOldView is, under the same names and region. Callers that navigate
        // by name therefore need no change when the toggle flips.
        if (IsFeatureEnabled(FeatureName.NewTSForPolaris))
        {
            // The last argument sets IsWizardTriggeredFromTools on the view model: true for the
            // FromTools name, false for the FromDetectConnect name.
            RegisterViewFactory<TransferSettingsWizardView, TransferSettingsWizardViewModel>("TransferSettingsWizardViewFromTools", "ModalDialogRegion", vm => vm.IsWizardTriggeredFromTools = true);
            RegisterViewFactory<TransferSettingsWizardView, TransferSettingsWizardViewModel>("TransferSettingsWizardViewFromDetectConnect", "ModalDialogRegion", vm => vm.IsWizardTriggeredFromTools = false);
        }
        else
        {
            RegisterViewFactory<TransferSettingsWizardOldView, TransferSettingsWizardViewModel>("TransferSettingsWizardViewFromTools", "ModalDialogRegion", vm => vm.IsWizardTriggeredFromTools = true);
            RegisterViewFactory<TransferSettingsWizardOldView, TransferSettingsWizardViewModel>("TransferSettingsWizardViewFromDetectConnect", "ModalDialogRegion", vm => vm.IsWizardTriggeredFromTools = false);
        }
    }
}
