/*
 * Registers the fitting ranges view in the non-modal dialog region and exposes a command that
 * opens it. The command can execute only while the view is not showing. Handlers for view
 * activation and deactivation flip a shared flag and refresh the command so its can-execute state
 * is checked again. Initialize must run before those events arrive, because the handlers call
 * Refresh on the command that Initialize creates.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingRanges
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class FittingRangesModule : Module
    {
        /// <summary>
        /// Read by the command's can-execute predicate and written by both event handlers.
        /// </summary>
        private Boolean fittingRangesGraphIsAlreadyShown = false;
        private readonly Lazy<IViewController> viewController;
        private IUICommand showFittingRanges;

        [ImportingConstructor]
        public FittingRangesModule(Lazy<IViewController> viewController,
                                      IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.viewController = viewController;
        }


        public override void Initialize()
        {
            // Both subscriptions are delivered on the background thread, so the flag is written
            // off the main thread.
            SubscribeToEvent<BeforeNewViewActivatedEvent>(OnNewViewActivated, EventThread.BackgroundThread);
            SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivated, EventThread.BackgroundThread);

            RegisterViewFactory<FittingRangesView, FittingRangesViewModel>("FittingRangesView", "NonModalDialogRegion");

            // The lazy view controller is resolved only when the command first executes.
            showFittingRanges = new UICommand(() => viewController.Value.ActivateView("FittingRangesView"),
                 () => !fittingRangesGraphIsAlreadyShown)
            {
                Id = "ShowFittingRanges",
                DescriptionKey = "String.FittingRanges.Command.ShowFittingRanges.Description",
            };
            RegisterCommand(showFittingRanges);
        }

        private void OnNewViewActivated(BeforeNewViewActivatedEvent e)
        {
            // Only this view's activation matters; events for any other view name leave the flag
            // and command untouched.
            if (e.ViewName == "FittingRangesView") 
            {
                fittingRangesGraphIsAlreadyShown = true;
                // Refresh prompts the command to evaluate its predicate again, which now returns
                // false.
                showFittingRanges.Refresh();
            }
        }

        private void OnViewDeactivated(ViewDeactivatedEvent e)
        {
            if (e.ViewName == "FittingRangesView") 
            {
                // Setting the flag back to false lets the view be opened again after it closes.
                fittingRangesGraphIsAlreadyShown = false;
                showFittingRanges.Refresh();
            }
        }
    }
}
