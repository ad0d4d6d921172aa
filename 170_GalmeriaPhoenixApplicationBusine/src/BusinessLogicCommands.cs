/*
 * Registers the business-tier commands into the command catalog when Initialize is called. Most
 * commands are built directly with new. The last three come from injected factory delegates, so
 * the composition container supplies their dependencies. CloseDefaultRegionView is the only
 * directly built command that receives an injected dependency, the view controller. The class is a
 * singleton and keeps the factories and the controller only so that Initialize can use them.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(BusinessLogicCommands), IsSingleton = true)]
    public sealed class BusinessLogicCommands
    {
        private readonly ICommandCatalog commandCatalog;
        /// <summary>
        /// Factory delegates whose target types, where shown, are exported with IsSingleton =
        /// false, so each call here asks the container for an instance rather than reusing a shared
        /// one.
        /// </summary>
        private readonly ExecutePendingActionsCommand.Factory executePendingActionsCommandFactory;
        private readonly UnconditionallyExitPediatricMode.Factory unconditionallyExitPediatricModeFactory;
        private readonly ExecutePendingEventsCommand.Factory executePendingEventsCommandFactory;
        private readonly IViewController viewController;

        [ImportingConstructor]
        public BusinessLogicCommands(ICommandCatalog commandCatalog,
            ExecutePendingActionsCommand.Factory executePendingActionsCommandFactory,
            UnconditionallyExitPediatricMode.Factory unconditionallyExitPediatricModeFactory,
            ExecutePendingEventsCommand.Factory executePendingEventsCommandFactory,
            IViewController viewController)
        {
            this.commandCatalog = commandCatalog;
            this.executePendingActionsCommandFactory = executePendingActionsCommandFactory;
            this.unconditionallyExitPediatricModeFactory = unconditionallyExitPediatricModeFactory;
            this.executePendingEventsCommandFactory = executePendingEventsCommandFactory;
            this.viewController = viewController;
        }

        /// <summary>
        /// Called from BusinessTierFacadeModule.Initialize after the conditions are initialized.
        /// Each call builds and registers fresh command instances, so the catalog holds what the
        /// most recent registration supplied.
        /// </summary>
        public void Initialize()
        {
            commandCatalog.RegisterCommand(new LoadStandaloneDataCommand());
            // Constructing this command has a side effect: its constructor registers the
            // "NoahDataLoaded" condition through the service locator, so the condition catalog
            // must already be resolvable here.
            commandCatalog.RegisterCommand(new LoadNoahDataCommand());
            commandCatalog.RegisterCommand(new ReprescribeAndSwitchToTuning());
            commandCatalog.RegisterCommand(new UnloadCurrentSessionCommand());
            commandCatalog.RegisterCommand(new CheckNewAudiogramAvailableCommand());
            commandCatalog.RegisterCommand(new VerifyAcousticsCommand());
            commandCatalog.RegisterCommand(new VerifyAcousticsAfterConnection());
            commandCatalog.RegisterCommand(new EnsureAcousticsAreVerifiedCommand());
            commandCatalog.RegisterCommand(new CheckSuggestReevaluateMeasuredRecdCommand());
            commandCatalog.RegisterCommand(new CheckOfficeConnectionCommand());
            commandCatalog.RegisterCommand(new MuteTinnitusCommand());
            commandCatalog.RegisterCommand(new UnmuteTinnitusCommand());
            commandCatalog.RegisterCommand(new BrandsUnloadCurrentSessionCommand());
            commandCatalog.RegisterCommand(new CloseDefaultRegionView(viewController));
            commandCatalog.RegisterCommand(new ConversationActivityConsentNotificationCommand());
            commandCatalog.RegisterCommand(new ConversationActivityConsentNotificationNavigationCommand());
            commandCatalog.RegisterCommand(new ConversationActivityConsentNotificationSummaryNavigationCommand());
            commandCatalog.RegisterCommand(new NotificationCenterCloseCommand());
            // Invoking the factory resolves this command's pending-action executor, context
            // controller and optional logging at registration time.
            commandCatalog.RegisterCommand(executePendingActionsCommandFactory());
            commandCatalog.RegisterCommand(unconditionallyExitPediatricModeFactory());
            commandCatalog.RegisterCommand(executePendingEventsCommandFactory());
        }
    }
}
