/*
 * Backs a quick-tools screen that shows per-side instrument state, starts a connection on open and
 * offers buttons to go to fitting, the client list or the end step. Initialize reads the
 * standalone flag and looks up the navigation commands, then runs base initialization, builds left
 * and right side data and the client name, connects if it can and initializes the accessories
 * overview. AddCommands builds the button set, choosing a help popup or a single help button by
 * the NcrRebranding feature. Connection events then recompute the aggregate flags and each side's
 * data, and several events or actions close the view by name.
 */
namespace Galmeria.Phoenix.GenieViews.QuickTools
{
    // the shared accessories overview (QuickTools.Accessories holds the quick tools' own tab)
    using Galmeria.Phoenix.GenieViews.Accessories;
    using Application.ApplicationCore;
    using BusinessLogic.DetectConnectManager;
    using BusinessLogic.Office;
    using Application.BusinessTierFacade;
    using CommonUI;
    using CommonUI.Core;
    using Composition;
    using Configuration.FeatureToggles;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Support = CommonUI.Support;
    using InstrumentPersistenceStatus = Galmeria.Phoenix.BusinessLogic.InstrumentPersistenceStatus;

    [Export(typeof(QuickToolsViewModel), IsSingleton = false)]
    public class QuickToolsViewModel : ViewCollectionViewModelBase
    {
        /// <summary>
        /// Tab view names loaded as panels; the batteries list copies this one and appends, so its
        /// order is accessories, updater, batteries.
        /// </summary>
        private static readonly List<string> tabPanels = new List<string> { "QuickToolsAccessoriesView", "QuickToolsUpdaterView" };
        private static readonly List<string> tabPanelsWithBatteries = new List<string>(tabPanels) { "QuickToolsBatteriesView" };

        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<Support.ISelectionSupport> selectionSupport;
        private readonly Lazy<Support.IFittingSupport> fittingSupport;
        private readonly Lazy<IPhoenixVersion> phoenixVersion;
        private readonly QuickToolsSideData.Factory quickToolsSideDataFactory;
        /// <summary>
        /// Read once in Initialize; it is the only input to IsClientListAvailable.
        /// </summary>
        private bool isStandalone;
        /// <summary>
        /// Set by ExecuteToClientList so that the next navigation event closes this view.
        /// </summary>
        private bool closeOnNavigationChange;
        private IPhoenixCommand toBasicFittingCommand;
        private IPhoenixCommand toClientStepCommand;
        private IPhoenixCommand toEndCommand;
        private IPhoenixCommand toHelpCommand;

        /// <summary>
        /// Plain auto-property, unlike the flags below, so bindings see the value set during
        /// Initialize.
        /// </summary>
        public string ClientName { get; private set; }

        /// <summary>
        /// This flag and the two below are recomputed together on each connection event for the
        /// active session.
        /// </summary>
        public bool IsConnecting
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsProgramming
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsProgrammed
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public IPhoenixCommand ConnectCommand { get; private set; }

        public IPhoenixCommand DisconnectCommand { get; private set; }

        public IPhoenixCommand CancelCommand { get; private set; }

        /// <summary>
        /// Created in the constructor but only initialized at the end of Initialize and cleaned up
        /// in CleanupAfterClosing.
        /// </summary>
        public AccessoriesOverview Accessories { get; }

        public ObservableSideable<QuickToolsSideData> SideData { get; } = new ObservableSideable<QuickToolsSideData>();

        public HierarchicalUICommand HelpPopupCommands { get; private set; }

        [ImportingConstructor]
        public QuickToolsViewModel(
            Lazy<IViewFactoryCatalog> viewFactoryCatalog,
            Lazy<IViewController> viewController,
            Lazy<IOfficeClientManager> officeClientManager,
            IViewModelSupport viewModelSupport,
            Lazy<Support.ISelectionSupport> selectionSupport,
            Lazy<Support.IFittingSupport> fittingSupport,
            Lazy<IPhoenixVersion> phoenixVersion,
            AccessoriesOverview.Factory accessoriesOverviewFactory,
            QuickToolsSideData.Factory quickToolsSideDataFactory)
            : base(viewFactoryCatalog, viewModelSupport)
        {
            this.viewController = viewController;
            this.officeClientManager = officeClientManager;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.phoenixVersion = phoenixVersion;
            this.quickToolsSideDataFactory = quickToolsSideDataFactory;

            Accessories = accessoriesOverviewFactory("AccessoriesView");
        }

        public override string HelpId => "Help.53_QuickTools";

        public override void Initialize()
        {
            // Evaluated against the current fitting session.
            isStandalone = EvaluateCondition("IsStandalone", fittingSupport.Value.SessionId);

            // Looked up before base initialization so the handlers built around them can use them;
            // each handler still guards with ?. in case a lookup returns null.
            toBasicFittingCommand = GetCommand("To_BasicFitting");
            toClientStepCommand = GetCommand("To_ClientStep");
            toEndCommand = GetCommand("To_End");
            toHelpCommand = GetCommand("OpenHelp");

            // Initialize base class and all defined Commands
            base.Initialize();

            var instruments = selectionSupport.Value.Instruments;
            // If Instruments is null, both sides are built from null.
            SideData.Left = quickToolsSideDataFactory(instruments?.Left);
            SideData.Right = quickToolsSideDataFactory(instruments?.Right);

            var clientSummary = officeClientManager.Value.LoadClientSummary(fittingSupport.Value.ClientId);
            var clientNameFormatString = "String.SaveSettings.ClientName.Format(FirstName.LastName)".GetString();
            // Formatted with the current UI culture; for a format such as "{1}, {0}", first name
            // Ann and last name Lee give "Lee, Ann".
            ClientName = string.Format(CultureInfo.CurrentUICulture, clientNameFormatString, clientSummary.FirstName, clientSummary.LastName);

            // Connect only if ConnectCommand is available
            if (ConnectCommand?.CanExecute(null) == true)
            {
                ConnectCommand.Execute(null);
            }

            // Runs last, after any connection attempt has been started.
            Accessories.Initialize();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // With the feature on, help becomes a popup of subcommands and the navigation buttons
            // get no description; with it off, a single Help button is added.
            if (IsFeatureEnabled(FeatureName.NcrRebranding))
            {
                AddHelpPopupCommands();
            }
            else
            {
                Commands.Add(new UICommand(ExecuteHelp)
                {
                    Id = "Help",
                    LabelKey = "String.QuickTool.Command.Help.Label",
                    DescriptionKey = "String.QuickTool.Command.Help.Label",
                    Alignment = ButtonAlignment.Left
                });
            }

            // The third delegate ties this button to the standalone flag read in Initialize.
            Commands.Add(new UICommand(
                ExecuteToClientList,
                CanExecuteToClientList,
                IsClientListAvailable)
            {
                Id = "ClientList",
                LabelKey = "String.QuickTool.Command.ClientList.Label",
                DescriptionKey = IsFeatureEnabled(FeatureName.NcrRebranding) ? null : "String.QuickTool.Command.ClientList.Label",
                Alignment = ButtonAlignment.Left
            });

            Commands.Add(new UICommand(ExecuteToFitting, CanExecuteToFitting)
            {
                Id = "Fitting",
                LabelKey = "String.QuickTool.Command.Fitting.Label",
                DescriptionKey = IsFeatureEnabled(FeatureName.NcrRebranding) ? null : "String.QuickTool.Command.Fitting.Label",
                Alignment = ButtonAlignment.Right
            });
            Commands.Add(new UICommand(ExecuteExit, CanExecuteExit)
            {
                Id = "Exit",
                LabelKey = "String.QuickTool.Command.Exit.Label",
                DescriptionKey = IsFeatureEnabled(FeatureName.NcrRebranding) ? null : "String.QuickTool.Command.Exit.Label",
                Alignment = ButtonAlignment.Right
            });

            if (IsFeatureEnabled(FeatureName.NcrRebranding))
            {
                // Wraps the existing print command and is added only under the feature.
                Commands.Add(new UICommand(GetCommand("MenuAndToolBar.PrintFromMenu"))
                {
                    Id = "AdditionalLeftCommand",
                    LabelKey = "String.Command.MenuAndToolBar.PrintFromToolbar.Description",
                    GraphicKey = "Icon.Print"
                });

                // Without the feature, CancelCommand stays null.
                CancelCommand = new UICommand(ExecuteExit, CanExecuteExit);
            }

            // Assigned at the end of AddCommands; Initialize then runs it only when it is non-null
            // and can execute.
            ConnectCommand = GetCommand("MenuAndToolBar.Connect");
            DisconnectCommand = GetCommand("MenuAndToolBar.Disconnect");
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Each subscription here has a matching unsubscribe below; the two lists must stay in
            // step.
            SubscribeToEvent<Support.NavigationChangedEvent>(OnNavigationChanged);
            SubscribeToEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
            SubscribeToEvent<HattoriLaunchExecutedEvent>(OnHattoriLaunchExecuted);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<Support.NavigationChangedEvent>(OnNavigationChanged);
            UnsubscribeFromEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
            UnsubscribeFromEvent<HattoriLaunchExecutedEvent>(OnHattoriLaunchExecuted);
        }

        private void OnHattoriLaunchExecuted(HattoriLaunchExecutedEvent obj)
        {
            CloseView();
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Only requeries for this view's fitting session refresh the accessories.
            if (eventData.FittingSessionId == fittingSupport.Value.SessionId)
            {
                Accessories.Update();
            }
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            Accessories.CleanupAfterClosing();
        }

        protected override IList<PhoenixViewBase> LoadPanels()
        {
            // One rechargeable instrument on either side adds the batteries tab; a null instrument
            // list falls back to the two basic tabs.
            return selectionSupport.Value.Instruments?.Any(InstrumentFeatures.IsRechargeable) == true
                ? LoadPanelsByName(tabPanelsWithBatteries)
                : LoadPanelsByName(tabPanels);
        }

        private bool CanExecuteToFitting()
        {
            return toBasicFittingCommand?.CanExecute(null) == true;
        }

        private void ExecuteToFitting()
        {
            toBasicFittingCommand?.Execute(null);
            // Closes right away; the client list instead waits for the resulting navigation event.
            CloseView();
        }

        private bool CanExecuteToClientList()
        {
            return toClientStepCommand?.CanExecute(null) == true;
        }

        private bool IsClientListAvailable() => isStandalone;

        private void ExecuteToClientList()
        {
            // The flag is set before executing, so the navigation event this command raises finds
            // it set and closes the view.
            closeOnNavigationChange = true;
            toClientStepCommand?.Execute(null);
        }

        private bool CanExecuteExit()
        {
            return toEndCommand?.CanExecute(null) == true;
        }

        private void ExecuteExit()
        {
            toEndCommand?.Execute(null);
        }

        private void ExecuteHelp()
        {
            toHelpCommand?.Execute(HelpId);
        }

        private void OnNavigationChanged(Support.NavigationChangedEvent e)
        {
            // Navigating to the Accessories or Batteries task also closes the view, whether or not
            // the flag is set.
            if (closeOnNavigationChange ||
                e.Task == "Accessories" ||
                e.Task == "Batteries")
            {
                CloseView();
            }
        }

        private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            // Events for other fitting sessions are ignored.
            if (ActiveFittingSessionId != e.FittingSessionId)
            {
                return;
            }

            // With one side InProgress, IsConnecting is true and the other two flags are false.
            // With both sides Connected, one ModifiedAndNotYetWritten and one Ok, only
            // IsProgramming is true. With both Connected and Ok, only IsProgrammed is true.
            IsConnecting = e.ConnectionInfo.AsEnumerable().Any(info => info?.ConnectionStatus == InstrumentConnectionStatus.InProgress);
            IsProgramming = !IsConnecting &&
                            e.ConnectionInfo.AsEnumerable().Any() &&
                            e.ConnectionInfo.AsEnumerable().Any(info => info?.ConnectionStatus == InstrumentConnectionStatus.Connected &&
                                                                        info.PersistenceStatus == InstrumentPersistenceStatus.ModifiedAndNotYetWritten);
            // The Any guard matters because All is true on an empty sequence; empty connection
            // info leaves all three flags false.
            IsProgrammed = !IsConnecting &&
                    !IsProgramming &&
                    e.ConnectionInfo.AsEnumerable().Any() &&
                    e.ConnectionInfo.AsEnumerable().All(info => info?.ConnectionStatus == InstrumentConnectionStatus.Connected &&
                                                                info.PersistenceStatus == InstrumentPersistenceStatus.Ok);

            foreach (var side in SideData.Sides)
            {
                UpdateQuickToolsSideData(e, side);
            }
        }

        /// <summary>
        /// Updates one side's connected and issue flags and, once it is connected, its instrument.
        /// </summary>
        private void UpdateQuickToolsSideData(ConnectionStatusChangedEvent e, StrictSide side)
        {
            var info = e.ConnectionInfo.Value(side);
            SideData[side].IsConnected = SideData[side].HasInstrument && info != null &&
                                         info.ConnectionStatus == InstrumentConnectionStatus.Connected;
            // An issue means the side has an instrument but no info, is still in progress with
            // conflicts, or has an Unknown status.
            SideData[side].HasConnectionIssue = SideData[side].HasInstrument &&
                                                (info == null ||
                                                 (info.ConnectionStatus == InstrumentConnectionStatus.InProgress && info.Conflicts?.Any() == true) ||
                                                 info.ConnectionStatus == InstrumentConnectionStatus.Unknown);
            if (info != null && info.ConnectionStatus == InstrumentConnectionStatus.Connected)
            {
                // The selection is refreshed before it is read, so the side data gets the current
                // instrument.
                selectionSupport.Value.Refresh();
                SideData[side].UpdateInstrument(selectionSupport.Value.Instruments[side]);
            }
        }

        private void AddHelpPopupCommands()
        {
            // The parent's action does nothing; it only holds the subcommands.
            HelpPopupCommands = new HierarchicalUICommand(() => { })
            {
                Id = "HelpPopup",
                DescriptionKey = "String.Shell.AdditionalTools.Help.Description"
            };

            // General help comes first, ahead of the entries added below.
            HelpPopupCommands.Subcommands.Add(new UICommand(ExecuteHelp, () => toHelpCommand.CanExecute(HelpId))
            {
                Id = "Help",
                LabelKey = "String.Command.MenuAndToolBar.GeneralHelp.Label",
                GraphicKey = "ExternalLink"
            });

            string productSupportAddress = "Help.6_ProductSupport";
            // Looked up again here rather than reusing toHelpCommand; the lambdas capture this
            // instance.
            IPhoenixCommand openHelpCommand = GetCommand("OpenHelp");
            var productSupport = new UICommand(() => openHelpCommand.Execute(productSupportAddress),
                                               () => openHelpCommand.CanExecute(productSupportAddress))
            { Id = "MenuAndToolBar.ProductSupport", LabelKey = "String.Command.MenuAndToolBar.ProductSupport.Label", GraphicKey = "ExternalLink" };

            IPhoenixCommand openWebsiteCommand = GetCommand("OpenWebsite");
            // Resolved once while the commands are built; the lambdas capture the resulting
            // string.
            var remoteAssistanceLocalizedUrl = GetLocalizedString("String.About.RemoteAssistance.Website.Link");
            var remoteAssistance = new UICommand(() => openWebsiteCommand.Execute(remoteAssistanceLocalizedUrl),
                                                 () => openWebsiteCommand.CanExecute(remoteAssistanceLocalizedUrl))
            { Id = "MenuAndToolBar.OnlineRemoteAssistance", LabelKey = "String.Command.MenuAndToolBar.OnlineRemoteAssistance.Label", GraphicKey = "ExternalLink" };

            var companyWebsiteLocalizedUrl = GetLocalizedString("String.Command.MenuAndToolBar.CompanyWebsite.Link");
            var companyWebsite = new UICommand(() => openWebsiteCommand.Execute(companyWebsiteLocalizedUrl),
                                               () => openWebsiteCommand.CanExecute(companyWebsiteLocalizedUrl))
            { Id = "MenuAndToolBar.CompanyWebsite", LabelKey = "String.Command.MenuAndToolBar.CompanyWebsite.Label", GraphicKey = "ExternalLink" };

            var aboutDialog = new UICommand(() => viewController.Value.ActivateView("AboutView"))
            { Id = "MenuAndToolBar.About", LabelKey = "String.Command.MenuAndToolBar.About.Label" };

            // The localized format is filled with the version's ShortMarketVersionSplit.
            var resourceCenterLink = string.Format("String.Shell.TaskPane.Task.ResourceCenter.Link.Format(major.minor)".GetString(), phoenixVersion.Value.ShortMarketVersionSplit);
            var resourceCenter = new UICommand(() => openWebsiteCommand.Execute(resourceCenterLink),
                                               () => openWebsiteCommand.CanExecute(resourceCenterLink))
            { Id = "MenuAndToolBar.ResourceCenter", LabelKey = "String.Shell.AdditionalTools.ResourceCenter.Label", GraphicKey = "ExternalLink" };

            // The subcommands appear in this order after the general help entry.
            HelpPopupCommands.Subcommands.AddRange(
                new[]
                {
                    productSupport,
                    remoteAssistance,
                    companyWebsite,
                    resourceCenter,
                    aboutDialog
                });

            // The popup joins Commands at the point in AddCommands where this method is called,
            // before the client list button.
            Commands.Add(HelpPopupCommands);
        }

        private void CloseView()
        {
            // Closes by view name, so every close path in this class goes through here.
            viewController.Value.CloseView("QuickToolsView");
        }
    }
}
