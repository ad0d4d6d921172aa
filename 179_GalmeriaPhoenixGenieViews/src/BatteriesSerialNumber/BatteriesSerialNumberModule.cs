/*
 * Registers a modal dialog view for battery serial numbers and two commands that open and close it
 * through the view controller. The new-layout feature toggle decides which view class backs the
 * shared view name, while both variants use the same view model. The commands exist only after
 * Initialize has run.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Batteries;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.BatteriesSerialNumber;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class BatteriesSerialNumberModule : Module
{
    /// <summary>
    /// Lazy, so the view controller is resolved only when a command first runs, not when the module
    /// is built.
    /// </summary>
    private readonly Lazy<IViewController> viewController;

    [ImportingConstructor]
    public BatteriesSerialNumberModule(IModuleSupport moduleSupport, Lazy<IViewController> viewController)
        : base(moduleSupport)
    {
        this.viewController = viewController;
    }

    public override void Initialize()
    {
        if (IsFeatureEnabled(FeatureName.NewApplicationLayout))
            RegisterViewFactory<BatteriesSerialNumberView, BatteriesSerialNumberViewModel>("BatteriesSerialNumberView", "ModalDialogRegion");
        else
            RegisterViewFactory<BatteriesSerialNumberOldView, BatteriesSerialNumberViewModel>("BatteriesSerialNumberView", "ModalDialogRegion");

        RegisterCommand(new PhoenixCommand(ExecuteOpenBatteriesSerialNumberDialog, o => true) { Id = "OpenBatteriesSerialNumberView" });
        RegisterCommand(new PhoenixCommand(ExecuteCloseBatteriesSerialNumberDialog, o => true) { Id = "CloseBatteriesSerialNumberView" });
    }

    private void ExecuteOpenBatteriesSerialNumberDialog(object parameter)
    {
        // The command parameter is handed through to the activated view unchanged.
        viewController.Value.ActivateView("BatteriesSerialNumberView", null, parameter);
    }

    private void ExecuteCloseBatteriesSerialNumberDialog(object parameter)
    {
        // Closes by the same name the factory was registered under, so the two strings must stay
        // identical.
        viewController.Value.CloseView("BatteriesSerialNumberView");
    }
}
