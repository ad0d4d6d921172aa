/*
 * Registers the alert bar and toggle consent builders with DryIoc, and registers
 * ThemeSelectionController as one shared singleton under each type it exposes.
 */
using Syrora.OneApp.Lib.UI.Core.AppThemes;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;
using DryIoc;

namespace Syrora.OneApp.Lib.UI.Core;

public static class UICoreComposition
{
    public static void Configure(IRegistrator registrator)
    {
        registrator.Register<IAlertBarViewModelBuilder, AlertBarViewModelBuilder>();
        registrator.Register<IToggleConsentBuilder, ToggleConsentBuilder>();
        registrator.RegisterMany<ThemeSelectionController>(Reuse.Singleton);
    }
}
