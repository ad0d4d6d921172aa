/*
 * Provides the single End Session menu and toolbar command, whose target depends on standalone
 * mode: standalone goes to the client step, otherwise to the end step. Initialize reads the
 * standalone condition once and picks the description, and navigation events keep inClientView
 * current, so the command is disabled on the client step or while the current view is busy.
 */
using System;
using System.Linq.Expressions;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class EndSessionCommands : MenuAndToolBarCommandModule
    {
        private bool isStandalone;
        /// <summary>
        /// False until the first navigation event, so the command can be enabled before any
        /// navigation is reported.
        /// </summary>
        private bool inClientView;

        [ImportingConstructor]
        public EndSessionCommands(
            Lazy<IViewController> viewController,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IModuleSupport moduleSupport,
            [Instance(IsOptional=true)] Lazy<ILogging<EndSessionCommands>> logging = null)
            :
                base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging == null ? null : logging.Value)
        {
        }
        
        public override void Initialize()
        {
            var endSessionCommand = new EndSessionCommand(ExecuteEndSession, CanExecuteEndSession, () => true)
            {
                Id = "MenuAndToolBar.EndSession",
                LabelKey = GetLabelKey("MenuAndToolBar.EndSession"),
                DescriptionKey = GetToolTipKey("MenuAndToolBar.EndSession"),
            };

            isStandalone = EvaluateCondition("IsStandalone");
            if (isStandalone)
            {
                // In standalone mode the description is replaced with the standalone variant,
                // before the command is registered.
                SetCommandDescription(endSessionCommand, "MenuAndToolBar.EndSessionStandalone");
            }

            RegisterCommand(endSessionCommand);
            SubscribeToEvent<NavigationChangedEvent>(OnNavigationChanged, EventThread.UIThread);
        }

        protected virtual void OnNavigationChanged(NavigationChangedEvent e)
        {
            // A null event counts as being in the client view; for example, OrganizerStep
            // "ClientStep" disables the command, and any other step name enables it while the view
            // is idle.
            inClientView = e == null || e.OrganizerStep == "ClientStep";
            RefreshCommands();
        }

        private bool CanExecuteEndSession()
        {
            return !inClientView && !IsCurrentViewBusy;
        }

        private void ExecuteEndSession()
        {
            if (isStandalone)
            {
                // A performance-logging save-and-exit mark is recorded only when that sensor is
                // enabled; if no performance logging exists, both calls are skipped.
                if (LoggingExtensions.PerformanceAreasLogging?.IsChangingStepSensorEnabled() ?? false)
                {
                    LoggingExtensions.PerformanceAreasLogging?.OnSaveAndExit();
                }

                // Standalone sessions return to the client step instead of ending.
                TryExecuteCommand("To_ClientStep");
            }
            else
            {
                TryExecuteCommand("To_End");
            }
        }
    }
}
