/*
 * Registers the AutoFit error dialog in the modal dialog region and adds a command that opens it.
 * Initialize uses the AutoFitIntermediate feature toggle to pick one of two view classes. Both are
 * registered under the same view name, "AutoFitErrorView", so the command handler does not need to
 * know which one was chosen.
 */
using System;
using System.Reflection;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AutoFitError
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AutoFitErrorModule : Module
    {
        /// <summary>
        /// Resolved only when the open command first runs, not when the module is constructed.
        /// </summary>
        private readonly Lazy<IViewController> viewController;

        [ImportingConstructor]
        public AutoFitErrorModule(Lazy<IViewController> viewController, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.viewController = viewController;
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.AutoFitIntermediate))
            {
                // Only the newer view configures its view model to mark the OK command as
                // preferred; the older view keeps the default.
                RegisterViewFactory<AutoFitErrorView, AutoFitErrorViewModel>(
                                                                             "AutoFitErrorView",
                                                                             "ModalDialogRegion",
                                                                             vm => vm.ShouldOkCommandBePreferred = true);
            }
            else
            {
                RegisterViewFactory<AutoFitErrorOldView, AutoFitErrorViewModel>("AutoFitErrorView", "ModalDialogRegion");
            }

            // The command can always execute.
            var openErrorDialogCommand = new PhoenixCommand(OpenAutoFitErrorDialog, o => true)
            {
                Id = "OpenAutoFitErrorDialog",
            };

            RegisterCommand(openErrorDialogCommand);
        }

        private void OpenAutoFitErrorDialog(object e)
        {
            // The command parameter is cast to string and passed as the view state. A null
            // parameter passes through as null, and a parameter of any other type throws
            // InvalidCastException.
            viewController.Value.ActivateView("AutoFitErrorView", applicationState: null, state: (string)e);
        }
    }
}
