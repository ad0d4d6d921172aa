/*
 * Opens the detect-and-connect dialog, or switches an already active one to a new mode through the
 * ShowInMode command. It closes the dialog through the SetDialogResult command. The same
 * parameters go either to the command or to view activation, so the window receives them on both
 * paths. The async variant also blocks navigation input while it works.
 */
namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow;

using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;

[Export("DetectConnectOneWindowActivator", typeof(IDetectConnectOneWindowActivator), IsSingleton = false)]
public class DetectConnectOneWindowActivator : IDetectConnectOneWindowActivator
{
    private readonly Lazy<IViewController> viewController;
    private readonly Lazy<ICommandCatalog> commandCatalog;
    private readonly Lazy<IViewInteractionController> navigationViewInteractionController;

    [ImportingConstructor]
    public DetectConnectOneWindowActivator(Lazy<IViewController> viewController,
        Lazy<ICommandCatalog> commandCatalog,
        [Instance("NavigationViewInteractionController")] Lazy<IViewInteractionController> navigationViewInteractionController)
    {
        this.viewController = viewController;
        this.commandCatalog = commandCatalog;
        this.navigationViewInteractionController = navigationViewInteractionController;
    }

    public void Activate(DetectConnectInitParams detectConnectInitParameters)
    {
        if (viewController.Value.IsInActiveViews(DetectConnectOneWindowModule.ViewName))
        {
            commandCatalog.Value.GetCommand("DetectConnect.OneWindow.ShowInMode").Execute(detectConnectInitParameters);
        }
        else
        {
            viewController.Value.ActivateView(DetectConnectOneWindowModule.ViewName, null,
                detectConnectInitParameters);
        }
    }

    public async Task ActivateAsync(DetectConnectInitParams detectConnectInitParameters)
    {
        // Navigation input stays blocked while the view opens or changes mode, and is unblocked
        // after the await completes.
        navigationViewInteractionController.Value.BlockInteraction();
        if (viewController.Value.IsInActiveViews(DetectConnectOneWindowModule.ViewName))
        {
            commandCatalog.Value.GetCommand("DetectConnect.OneWindow.ShowInMode").Execute(detectConnectInitParameters);
        }
        else
        {
            // ConfigureAwait(false) means UnblockInteraction below may run off the caller's
            // synchronization context.
            await viewController.Value.ActivateViewAsync(DetectConnectOneWindowModule.ViewName, detectConnectInitParameters).ConfigureAwait(false);
        }
        navigationViewInteractionController.Value.UnblockInteraction();
    }

    public Task DeactivateAsync(bool dialogResult)
    {
        // If no command is registered under this name, the null-conditional call skips it. The
        // returned task is already complete in either case.
        commandCatalog.Value.GetCommand("DetectConnect.OneWindow.SetDialogResult")?.Execute(dialogResult);
        return Task.CompletedTask;
    }
}
