/*
 * Registers the import clients dialog for the modal dialog region under one view name, choosing
 * the view class by a feature toggle. Both choices share ImportClientsViewModel. It also registers
 * the ImportClients menu command, which activates that view by the same name. The view factory is
 * registered in Initialize before the command, so the name the command activates already has a
 * view.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.ImportClients
{
    /// <summary>
    /// The menu command "MenuAndToolBar.ImportClients" (the client list and the menu execute it) opens the import dialog.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ImportClientsModule : MenuAndToolBarCommandModule
    {
        /// <summary>
        /// Registration and activation both use this name, so changing it in only one place leaves
        /// the command unable to find the dialog.
        /// </summary>
        private const string ViewName = "ImportClientsView";
        /// <summary>
        /// The controller is resolved only when the command first runs, through Value.
        /// </summary>
        private readonly Lazy<IViewController> viewController;

        [ImportingConstructor]
        public ImportClientsModule(Lazy<IViewController> viewController, Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<ImportClientsModule>> logging = null) :
                base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging?.Value)
        {
            this.viewController = viewController;
        }

        /// <summary>
        /// Only one of the two view classes is registered per run, depending on the feature state
        /// when Initialize is called.
        /// </summary>
        public override void Initialize()
        {
            // The view model shows the new dialog's texts and commands with this feature, the old ones without it.
            if (IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
            {
                RegisterViewFactory<ImportClientsView, ImportClientsViewModel>(ViewName, "ModalDialogRegion");
            }
            else
            {
                RegisterViewFactory<ImportClientsOldView, ImportClientsViewModel>(ViewName, "ModalDialogRegion");
            }

            // The command is enabled only if the shared check passes and the HcpEditingClient
            // condition is false.
            RegisterCommand(CreateCommand(MenuAndToolBarSharedCommandNames.ImportClients,
                () => viewController.Value.ActivateView(ViewName),
                () => CanExecute(MenuAndToolBarSharedCommandNames.ImportClients) && !EvaluateCondition("HcpEditingClient")));
        }
    }
}
