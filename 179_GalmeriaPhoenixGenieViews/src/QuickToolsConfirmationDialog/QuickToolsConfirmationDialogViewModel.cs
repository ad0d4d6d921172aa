/*
 * Backs the quick tools confirmation dialog, which shows the client's name and per-side instrument
 * data. It offers a ClientList command to leave and a Connect command to go on to quick tools.
 * Initialize picks the close behavior by whether the fitting is standalone, loads data into a
 * short-lived temporary session, reads the left and right instrument selections from it and then
 * closes it. Later SessionDataLoadedEvent notifications for the current fitting session rebuild
 * the side data. The two UI commands forward to navigation commands obtained in Initialize.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews.CrossCutting.TemporarySession;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.QuickToolsConfirmationDialog
{
    [Export(typeof(QuickToolsConfirmationDialogViewModel), IsSingleton = false)]
    public class QuickToolsConfirmationDialogViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        /// <summary>
        /// Creates one side data object per InstrumentKey and is called for both Left and Right on
        /// every refresh.
        /// </summary>
        private readonly QuickToolsConfirmationDialogSideData.Factory quickToolsConfirmationDialogSideDataFactory;
        /// <summary>
        /// Both command fields stay null until Initialize, so the CanExecute methods return false
        /// before then.
        /// </summary>
        private IPhoenixCommand closeDialogCommand;
        private IPhoenixCommand toQuickToolsCommand;

        public ObservableSideable<QuickToolsConfirmationDialogSideData> SideData { get; } = new ObservableSideable<QuickToolsConfirmationDialogSideData>();

        [ImportingConstructor]
        public QuickToolsConfirmationDialogViewModel(
            Lazy<IOfficeClientManager> officeClientManager,
            IViewModelSupport viewModelSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            QuickToolsConfirmationDialogSideData.Factory quickToolsConfirmationDialogSideDataFactory)
            : base(viewModelSupport)
        {
            this.officeClientManager = officeClientManager;
            this.fittingSupport = fittingSupport;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.temporarySessionManager = temporarySessionManager;
            this.quickToolsConfirmationDialogSideDataFactory = quickToolsConfirmationDialogSideDataFactory;
        }

        public string ClientName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public override void Initialize()
        {
            // In a standalone fitting, closing only sets DialogResult to false; otherwise it goes
            // through the To_End command.
            var isStandaloneFitting = EvaluateCondition("IsStandalone", this.fittingSupport.Value.SessionId);

            closeDialogCommand = isStandaloneFitting
                ? new PhoenixCommand(o => { this.DialogResult = false; }, o => { return true; })
                : GetCommand("To_End");

            toQuickToolsCommand = GetCommand(
                "To_QuickToolsInitialize");

            base.Initialize();

            // The temporary session is opened, filled through LoadStandaloneDataCommand if that
            // command exists, read by UpdateInstrumentData and closed last. The read must
            // therefore stay between the load and the close.
            var standaloneSession = this.temporarySessionManager.Value.StartTemporarySession(
                GenieTemporarySessionOwner.QuickTools,
                transferMediumConnection: false); // an inactive session is one that holds no medium connection (isActive -> transferMediumConnection)
            GetCommand("LoadStandaloneDataCommand")?.Execute(standaloneSession.SessionId);

            var summary = this.officeClientManager.Value.LoadClientSummary(this.fittingSupport.Value.ClientId);
            var clientNameFormat = PhoenixStringExtension.GetString("String.SaveSettings.ClientName.Format(FirstName.LastName)");
            // For example, a format of "{0} {1}" with FirstName "A" and LastName "B" gives "A B",
            // formatted with the UI culture.
            this.ClientName = string.Format(CultureInfo.CurrentUICulture, clientNameFormat, summary.FirstName, summary.LastName);

            this.UpdateInstrumentData(standaloneSession.SessionId);
            this.temporarySessionManager.Value.CloseTemporarySession(standaloneSession);
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // With PairGeniePro enabled, both commands have no description; otherwise the
            // description reuses the label key. Connect is marked preferred only when that feature
            // is enabled.
            this.Commands.Add(new UICommand(
                this.ExecuteToClientList,
                this.CanExecuteToClientList)
            {
                Id = "ClientList",
                LabelKey = "String.QuickTool.Command.ClientList.Label",
                DescriptionKey = IsFeatureEnabled(FeatureName.PairGeniePro)
                    ? null
                    : "String.QuickTool.Command.ClientList.Label",
                Alignment = ButtonAlignment.Left
            });

            this.Commands.Add(new UICommand(
                this.ExecuteConnect,
                this.CanExecuteConnect)
            {
                Id = "Connect",
                LabelKey = "String.QuickTool.Command.Connect.Label",
                DescriptionKey = IsFeatureEnabled(FeatureName.PairGeniePro)
                    ? null
                    : "String.QuickTool.Command.Connect.Label",
                IsPreferred = IsFeatureEnabled(FeatureName.PairGeniePro)
            });
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<SessionDataLoadedEvent>(this.OnSessionDataLoaded);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<SessionDataLoadedEvent>(this.OnSessionDataLoaded);
        }

        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            // Only loads for this fitting's session id trigger a refresh; events for other
            // sessions are ignored.
            if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
            {
                this.UpdateInstrumentData(e.FittingSessionId);
            }
        }

        private void UpdateInstrumentData(string sessionId)
        {
            var instrumentKeys = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);

            // Each side gets a fresh object even for a null key, which the side data handles
            // through its null checks.
            this.SideData.Left = this.quickToolsConfirmationDialogSideDataFactory(instrumentKeys.Left);
            this.SideData.Right = this.quickToolsConfirmationDialogSideDataFactory(instrumentKeys.Right);
        }

        private bool CanExecuteToClientList() => closeDialogCommand?.CanExecute(null) ?? false;

        /// <summary>
        /// DialogResult is set to false after the close command runs, whichever command was chosen
        /// in Initialize.
        /// </summary>
        private void ExecuteToClientList()
        {
            closeDialogCommand?.Execute(null);
            this.DialogResult = false;
        }

        private bool CanExecuteConnect() => toQuickToolsCommand?.CanExecute(null) ?? false;

        private void ExecuteConnect()
        {
            // The condition is registered as always false before navigating, so it is in place
            // when the To_QuickToolsInitialize command runs.
            RegisterCondition(
                "CanVerifyAcousticsDuringNavigation",
                _ => false);

            toQuickToolsCommand.Execute(null);
            this.DialogResult = true;
        }

        public override string HelpId => "Help.53_QuickTools";
    }
}
