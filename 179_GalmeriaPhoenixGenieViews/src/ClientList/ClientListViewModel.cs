/*
 * Presents the office's clients and their sessions as one selectable hierarchy, loads it in
 * batches, and runs an edit mode for creating or changing one client. Initialize reads the
 * repository's client count and requests a first batch, and each ClientSummaryReadyEvent appends
 * clients and requests the next batch until that count is reached. Selection changes go through
 * the SelectedItems and SelectedItem setters. These set the fitting support's current client id,
 * the active office session and the single-selection flag, then refresh SelectedClient and
 * Birthdate and publish a ClientsSelectionChangedEvent. Entering edit mode creates an
 * EditableClientData and stashes the selection and ShowDetails. Save, discard and cancel all end
 * in ExitEditing, which restores them.
 */
using Prism;
using Prism.Regions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using ICommand = System.Windows.Input.ICommand;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    /// <summary>
    /// Exported as non-singleton, so each import gets its own instance. KeepAlive, further down,
    /// keeps that instance in its region, so selection, search text and edit state carry over
    /// between visits.
    /// </summary>
    [Export(new[] { typeof(ClientListViewModel) }, IsSingleton = false)]
    public class ClientListViewModel : PhoenixViewModelBase, IRegionMemberLifetime, IActiveAware, ICanBlockUserInteraction, ILoggable
    {
        // Forwarded to the ClientsSource so views bind to this view model while the list keeps the
        // command's state.
        public ICommand CoerceSelectedItemsCommand => ClientsList.CoerceSelectedItemsCommand;
        public ICommand OpenSessionCommand { get; private set; }

        public ICommand SortCommand => ClientsList.SortCommand;

        // The setter both applies the sort to the list and persists its member path and direction
        // as two preferences, which Initialize reads back on the next start.
        public ColumnSortMethod SortMethod
        {
            get => ClientsList.SortMethod;
            set
            {
                ClientsList.SortMethod = value;
                this.preferenceManager.Value.SetPreference(SortMemberPreferencePath, value.SortMemberPath);
                this.preferenceManager.Value.SetPreference(SortDirectionPreferencePath, value.SortDirection);
                RaisePropertyChanged();
            }
        }

        // Shared by Initialize, which reads both preferences, and the SortMethod setter, which
        // writes them, so the two must keep the same category and element names.
        private static readonly PreferencePath SortMemberPreferencePath = new() { Category = "ClientList", Element = "SortMemberPath" };
        private static readonly PreferencePath SortDirectionPreferencePath = new() { Category = "ClientList", Element = "SortDirectionAscending" };

        // Batch sizes for repositories of 200 or more clients, indexed by clientBatchGroup. With
        // 1000 clients and full batches, requests start at offsets 0, 50, 150, 350 and 650, and
        // the fifth batch of 500 brings the received count to 1000, which ends the chain.
        private readonly int[] clientsBatchCountLarge = new[] { 50, 100, 200, 300, 500 };
        // Used when the repository holds fewer than 200 clients, so every request asks for 100.
        // With 150 clients that is one request at offset 0 and one at offset 100.
        private readonly int[] clientsBatchCountSmall = new[] { 100 };

        // Services are injected as Lazy, so each is resolved on its first .Value access rather
        // than at construction.
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IOfficeSessionManager> officeSessionManager;
        private readonly Lazy<IOfficeLoggingDataManager> officeLoggingDataManager;
        private readonly Lazy<ISessionManager> fittingSessionManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IPerformanceAreasLogging> performanceAreasLogging;
        // Written only by RaiseSelectedClientsChanged and read by the HcpSelectedClients
        // condition.
        private bool anyClientSelected;
        // True when exactly one client, or one session, is the effective selection. OpenSession
        // refuses to run while it is false, and the HcpClientOrSessionSelected condition exposes
        // it.
        protected bool hasSingleClientOrSessionSelected;

        // Backing field for IActiveAware.IsActive. The property setter compares against it, so
        // reassigning the same value neither raises IsActiveChanged nor re-runs the activation
        // steps.
        private bool isActive;

        public IUICommand SearchCommand { get; private set; }
        public IUICommand NewClientCommand { get; private set; }

        public IUICommand EditClientCommand { get; private set; }

        public IUICommand DeleteSelectionCommand { get; private set; }

        public IUICommand SaveClientCommand { get; private set; }
        public IUICommand FastAddRandomClientCommand { get; private set; }

        public IUICommand DiscardChangesCommand { get; private set; }
        public IUICommand CancelCommand { get; private set; }

        public IUICommand ExportCommand { get; private set; }
        public IUICommand ExportAllCommand { get; private set; }
        public IUICommand ExportActivityLogsCommand { get; private set; }

        public IUICommand ImportCommand { get; private set; }

        // Created once in the constructor. Items, SelectedItems, SelectedItem, SelectedSession and
        // the sort members all read through this object.
        public ClientsSource ClientsList
        {
            get => GetBackingValue<ClientsSource>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Fwds Items prop to underlying ClientList. Is bound from Views.
        /// </summary>
        public UICollection<object> Items => ClientsList.Items;

        public bool SelectedItemsChanged { get => GetBackingValue<bool>(); set => SetBackingValue(value); }

        /// <summary>
        /// Fwds Items prop to underlying ClientList for the multiple selection changes. Is bound from Views.
        /// When replacing the selected items in the list the current selection has to be cleared first. Dont use
        /// setter directly.
        /// </summary>
        public IList SelectedItems
        {
            get => ClientsList.SelectedItems;
            set
            {
                // When CanSelect is false, the whole assignment is dropped: the list keeps its old
                // selection and nothing below runs. OpenSession sets it false, and activation sets
                // it back to true.
                if (!CanSelect) { return; }

                // The list is updated first, because UpdateSelectedClients and
                // RefreshSelectedClient read the selection back from ClientsList.
                ClientsList.SelectedItems = value;

                // A null selection skips the per-item handling but still updates the
                // selected-clients list, the event and the command refresh below.
                if (value == null)
                {
                    hasSingleClientOrSessionSelected = false;
                }
                else
                {
                    // Counted by interface, so with one client and two of its sessions selected
                    // this gives 1 and 2, and the one-client branch wins.
                    var numberOfSelectedClients = value.OfType<IClientData>().Count();
                    var numberOfSelectedSessions = value.OfType<ISessionData>().Count();

                    // With several clients, the current client id and the list's selected client
                    // are dropped and the flag is cleared. The active office session is left as it
                    // is here.
                    if (numberOfSelectedClients > 1)
                    {
                        ClearSelectedClient();
                    }
                    else if (numberOfSelectedClients == 1)
                    {
                        // The single client is taken from the selection wherever it appears, since
                        // with a mixed selection of one client plus sessions it may not be first.
                        var client = value.OfType<IClientData>().First();

                        // An existing client id is kept. The new client becomes the current one
                        // only when no id is set yet, and a removed client leaves the id null.
                        if (fittingSupport.Value.ClientId == null)
                        {
                            fittingSupport.Value.ClientId = client.IsRemoved ? null : client.ClientId;
                            ClientsList.SelectedClient = client;
                        }

                        // Picks the first session that is marked default and isn't removed. A
                        // client without one gets no session activated.
                        var defaultSession = client.Sessions.FirstOrDefault(s => s.IsDefault && !s.IsRemoved);

                        // select default OR own session here
                        if (!client.IsRemoved && defaultSession is { IsValid: true })
                        {
                            // Only a valid default session of a non-removed client is activated.
                            officeSessionManager.Value.SetActiveSession(defaultSession.OfficeSessionId);
                        }

                        hasSingleClientOrSessionSelected = true;
                    }
                    else if (numberOfSelectedSessions > 1)
                    {
                        // Several sessions don't name one client, so the active session of the
                        // current client is cleared along with the id.
                        if (fittingSupport.Value.ClientId != null)
                        {
                            officeSessionManager.Value.ClearActiveSession(fittingSupport.Value.ClientId);
                            fittingSupport.Value.ClientId = null;
                        }

                        hasSingleClientOrSessionSelected = false;
                    }
                    else if (numberOfSelectedSessions == 1 && ClientsList.SelectedClient is { IsRemoved: false })
                    {
                        // At this point no client is in the selection, so the session is read from
                        // value[0], and its owner is taken from the list's SelectedClient.
                        fittingSupport.Value.ClientId = ClientsList.SelectedClient.ClientId;

                        if (((ISessionData)value[0]).IsValid)
                        {
                            officeSessionManager.Value.SetActiveSession(((ISessionData)value[0]).OfficeSessionId);
                        }

                        hasSingleClientOrSessionSelected = true;
                    }
                    else if (numberOfSelectedSessions == 0)
                    {
                        // Neither clients nor sessions are selected, for example a selection
                        // holding only other item types.
                        hasSingleClientOrSessionSelected = false;
                    }
                    else
                    {
                        // Reached only for one session while the list has no selected client, or a
                        // removed one. The flag is set, but no client id or session is assigned.
                        hasSingleClientOrSessionSelected = true;
                    }
                }

                // RefreshSelectedClient publishes the selection from the previous selectedClients.
                // UpdateSelectedClients then recomputes that list, and the next call publishes the
                // new one.
                RefreshSelectedClient();

                UpdateSelectedClients();

                RaiseSelectedClientsChanged();

                // Toggles the bound flag so views re-query the commands that depend on the
                // selection.
                RefreshSelectedItemsChanged();

                // These can-execute checks read selectedClients, so they are refreshed only after
                // UpdateSelectedClients has run.
                ExportCommand.Refresh();
                ExportAllCommand.Refresh();
                ExportActivityLogsCommand.Refresh();
            }
        }

        // Distinct clients touched by the selection, whether selected directly or as the parent of
        // a selected session. It stays null until UpdateSelectedClients first runs.
        private IList<IClientData> selectedClients;

        // For a selection of client A, a session of A and a session of B, this yields [A, B]. A
        // null selection yields an empty list.
        private void UpdateSelectedClients()
        {
            var list = ClientsList.SelectedItems?.Cast<object>().ToList() ?? new List<object>();

            var sessions = list.OfType<ISessionData>().ToList();
            selectedClients = list.OfType<IClientData>().Union(sessions.Select(session => session.Parent as IClientData)).Distinct().ToList();
        }

        /// <summary>
        /// Fwds SelectedItem prop to underlying ClientList.
        /// </summary>
        public object SelectedItem
        {
            get => ClientsList.SelectedItem;
            set
            {
                // Same CanSelect gate as SelectedItems: while selection is blocked the assignment
                // is ignored.
                if (!CanSelect) { return; }
                
                // Reference equality stops a repeated assignment from re-activating sessions and
                // re-initialising Birthdate.
                if (ClientsList.SelectedItem == value)
                {
                    return;
                }

                ClientsList.SelectedItem = value;
                // Clearing the single selection also clears the current client's active session,
                // but only when a client id is set.
                if (value == null && fittingSupport.Value.ClientId != null)
                {
                    officeSessionManager.Value.ClearActiveSession(fittingSupport.Value.ClientId);
                    fittingSupport.Value.ClientId = null;
                }
                else if (value is IClientData c)
                {
                    // A removed client becomes selected in the list, but it is not made the
                    // current client and its sessions are not activated.
                    fittingSupport.Value.ClientId = c.IsRemoved ? null : c.ClientId;
                    var defaultSession = c.Sessions.FirstOrDefault(s => s.IsDefault && !s.IsRemoved);
                    if (!c.IsRemoved && defaultSession != null)
                    {
                        officeSessionManager.Value.SetActiveSession(defaultSession.OfficeSessionId);
                    }
                }
                else if (value is ISessionData session)
                {
                    // A session is activated only when neither it nor its parent is removed.
                    // Otherwise the list selection changes but the client id stays as it was.
                    if(!session.IsRemoved && !session.Parent.IsRemoved)
                    {
                        fittingSupport.Value.ClientId = (session.Parent as IClientData).ClientId;
                        officeSessionManager.Value.SetActiveSession(session.OfficeSessionId);
                        RaisePropertyChanged("SelectedSession", "SelectedItem");
                    }
                }

                // Runs for every accepted change, so SelectedClient bindings and Birthdate always
                // follow the new item.
                RefreshSelectedClient();
            }
        }

        // While editing, this returns the editable copy. During ExecuteEditClient,
        // enteringEditClientMode makes it return the list's client, which the copy is built from.
        public IClientData SelectedClient => IsInEditMode && !enteringEditClientMode ? clientToEdit : ClientsList.SelectedClient;

        public ISessionData SelectedSession => ClientsList.SelectedSession;

        public string SearchText
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        // EnterEditing forces this on and ExitEditing restores the value it had before editing.
        public bool ShowDetails { get => GetBackingValue<bool>(); set => SetBackingValue(value); }

        // Gates the commands through their third delegate, and is checked by ConfirmClosing,
        // OnDateChanged and the HcpEditingClient condition.
        public bool IsInEditMode { get => GetBackingValue<bool>(); set => SetBackingValue(value); }

        // public properties to pass into fields view
        public Birthdate Birthdate { get; }

        // Replaced on each new or edit command. ExitEditing leaves it assigned, so
        // IsUnchangedEditMode and CanExecuteDiscardChanges still see the last edited client after
        // editing ends.
        private EditableClientData clientToEdit;
        private readonly Lazy<ILogging<ClientListViewModel>> logging;
        // True from the start of ExecuteEditClient until EnterEditing finishes. Meanwhile it
        // disables deletion and keeps SelectedClient on the list's client.
        private bool enteringEditClientMode;
        private bool isAddingNewClient;
        // The previous* fields are captured by EnterEditing and restored by ExitEditing.
        // ExecuteSaveClient nulls the selection ones for a new client, so that ExitEditing then
        // clears the selection instead.
        private bool previousShowDetails;
        private IEnumerable<object> previousSelectedItems;
        private object previousSelectedItem;
        // Makes SelectInitialClientAndSession act at most once per instance, even though it runs
        // for every batch.
        private bool initialClientSessionSelected;
        // Batch-loading state, reset by RequestFirstGroupOfClients. The received count doubles as
        // the offset of the next request.
        private int numberOfClientsReceived;
        private int numberOfClientsInRepository;
        private int clientBatchGroup;

        // Each entry becomes a label key "String.ClientList.ClientDetails.{entry}.Label" in
        // RequiredFieldsInformation, so the entries must match the resource keys.
        private readonly String[] requiredFields =
        [
            nameof(EditableClientData.LastName),
            "BirthDate", // the entry MissingFields names (the member is Birthdate)
            nameof(EditableClientData.FirstName)
        ];

        /// <summary>
        /// Used by shell tuggle button
        /// </summary>
        public bool CanSelect { get => GetBackingValue<bool>(); set => SetBackingValue(value); }

        // Reads the client data import/export feature toggle. It gates the availability of the
        // import and export commands, and selects which delete confirmation dialog is shown.
        public bool IsImportExportEnabled => IsFeatureEnabled(FeatureName.ClientDataImportExport);

        // Recomputed by DoShowRequiredFieldsInformation after edits, selection refreshes,
        // Initialize and the new and edit commands.
        public bool ShowRequiredFieldsInformation
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }



        [LanguageChangeAware]
        public string RequiredFieldsInformation
        {
            get
            {
                // With labels such as "Last name", "Birth date" and "First name" and a separator
                // of ", ", the joined text "Last name, Birth date, First name" is placed in the
                // format string's first slot.
                var listFieldSeparator = GetLocalizedString("String.ClientList.Validation.ListFields.Format(Value)");
                var localizedFields = requiredFields.Select(s => GetLocalizedString($"String.ClientList.ClientDetails.{s}.Label"));
                var localizedFieldString = string.Join(listFieldSeparator, localizedFields);

                return string.Format(CultureInfo.InvariantCulture,
                    GetLocalizedString("String.ClientList.Validation.FillOutRequired.Format(Value)"),
                    localizedFieldString);
            }
        }


        // Null when no optional logging was injected. Callers use ?. or pass it to a using
        // statement, which accepts a null resource.
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]

        public ClientListViewModel(
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IOfficeSessionManager> officeSessionManager,
            Lazy<IOfficeLoggingDataManager> officeLoggingDataManager,
            Lazy<ISessionManager> fittingSessionManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<ISortingService> sortingService,
            Lazy<IViewController> viewController,
            IViewModelSupport viewModelSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IPerformanceAreasLogging> performanceAreasLogging,
            Birthdate.Factory birthdateFactory,
            [Instance(IsOptional = true)] Lazy<ILogging<ClientListViewModel>> logging = null)            : base(viewModelSupport)
        {
            // The constructor only stores services and builds the list and Birthdate. Loading
            // waits for Initialize. The DateChanged handler attached here is detached in
            // UnsubscribeFromEvents.
            this.logging = logging;
            this.officeClientManager = officeClientManager;
            this.officeSessionManager = officeSessionManager;
            this.officeLoggingDataManager = officeLoggingDataManager;
            this.fittingSessionManager = fittingSessionManager;
            this.confirmationService = confirmationService;
            this.preferenceManager = preferenceManager;
            this.sortingService = sortingService;
            this.viewController = viewController;
            this.fittingSupport = fittingSupport;
            this.performanceAreasLogging = performanceAreasLogging;

            ClientsList = new ClientsSource();
            Birthdate = birthdateFactory();
            Birthdate.DateChanged += OnDateChanged;
        }

        public override void Initialize()
        {
            base.Initialize();

            // The stored sort is applied before the first batch is requested, so the list has its
            // sort method set before any clients arrive.
            ClientsList.SortMethod = new ColumnSortMethod
            {
                SortMemberPath = this.preferenceManager.Value.GetPreference<string>(SortMemberPreferencePath),
                SortDirection = this.preferenceManager.Value.GetPreference<bool>(SortDirectionPreferencePath)
            };

            RequestFirstGroupOfClients();

            // With no client being edited, CanExecuteSaveClient is false, so this sets the flag to
            // true.
            ShowRequiredFieldsInformation = DoShowRequiredFieldsInformation();
        }

        // Each subscription here has a matching removal in UnsubscribeFromEvents. Both lists must
        // be changed together.
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<ClientSummaryReadyEvent>(OnClientSummaryReadyEvent);
            SubscribeToEvent<SessionRemovedEvent>(OnSessionRemoved);
            SubscribeToEvent<SessionAddedEvent>(OnSessionAdded);
            SubscribeToEvent<ClientAddedEvent>(OnClientAdded);
            SubscribeToEvent<ClientRemovedEvent>(OnClientRemoved);
            SubscribeToEvent<ClientsMigrationFinished>(OnClientsMigrationFinished);
            ClientsList.SelectedItemCollapsed += OnSelectedItemCollapse;
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ClientSummaryReadyEvent>(OnClientSummaryReadyEvent);
            UnsubscribeFromEvent<SessionRemovedEvent>(OnSessionRemoved);
            UnsubscribeFromEvent<SessionAddedEvent>(OnSessionAdded);
            UnsubscribeFromEvent<ClientAddedEvent>(OnClientAdded);
            UnsubscribeFromEvent<ClientRemovedEvent>(OnClientRemoved);
            UnsubscribeFromEvent<ClientsMigrationFinished>(OnClientsMigrationFinished);
            ClientsList.SelectedItemCollapsed -= OnSelectedItemCollapse;
            Birthdate.DateChanged -= OnDateChanged;
        }

        // Each UICommand takes an execute action, a can-execute check and, where given, a third
        // delegate that ties it to edit mode or the import/export feature toggle.
        protected override void AddCommands()
        {
            base.AddCommands();

            SearchCommand = new UICommand(ExecuteSearch, CanExecuteSearch)
            {
                LabelKey = "String.ClientList.Command.Search.Label",
                DescriptionKey = "String.ClientList.Command.Search.Description",
                Id = "Search"
            };

            NewClientCommand = new UICommand(
                ExecuteNewClient,
                CanExecuteNewClient,
                () => !IsInEditMode)
            {
                LabelKey = "String.ClientList.Command.NewClient.Label",
                DescriptionKey = "String.ClientList.Command.NewClient.Description",
                Id = "NewClient"
            };

            EditClientCommand = new UICommand(
                ExecuteEditClient,
                CanExecuteEditClient,
                () => !IsInEditMode)
            {
                LabelKey = "String.ClientList.Command.EditClient.Label",
                DescriptionKey = "String.ClientList.Command.EditClient.Description",
                Id = "EditClient"
            };

            DeleteSelectionCommand = new UICommand(
                ExecuteDeleteSelection,
                CanExecuteDeleteSelection,
                () => !IsInEditMode)
            {
                LabelKey = "String.ClientList.Command.DeleteSelection.Label",
                DescriptionKey = "String.ClientList.Command.DeleteSelection.Description",
                Id = "DeleteSelection"
            };

            SaveClientCommand = new UICommand(
                ExecuteSaveClient,
                CanExecuteSaveClient,
                () => IsInEditMode)
            {
                LabelKey = "String.ClientList.Command.SaveClient.Label",
                DescriptionKey = "String.ClientList.Command.SaveClient.Description",
                Id = "SaveClient"
            };

            DiscardChangesCommand = new UICommand(
                ExecuteDiscardChanges,
                CanExecuteDiscardChanges,
                IsDiscardAvailable)
            {
                LabelKey = "String.ClientList.Command.DiscardChanges.Label",
                DescriptionKey = "String.ClientList.Command.DiscardChanges.Description",
                Id = "DiscardChanges"
            };

            CancelCommand = new UICommand(
                ExecuteCancel,
                CanExecuteCancel,
                () => IsInEditMode)
            {
                LabelKey = "String.ClientList.Command.Cancel.Label",
                DescriptionKey = "String.ClientList.Command.Cancel.Description",
                Id = "Cancel"
            };

            ExportCommand = new UICommand(
                ExecuteExport,
                CanExecuteExport,
                () => IsImportExportEnabled)
            {
                LabelKey = "String.ClientList.Command.Export.Label",
                DescriptionKey = "String.ClientList.Command.Export.Description",
                Id = "Export"
            };

            ExportAllCommand = new UICommand(
                ExecuteExportAll,
                CanExecuteExportAll,
                () => IsImportExportEnabled)
            {
                LabelKey = "String.ClientList.Command.ExportAll.Label",
                DescriptionKey = "String.ClientList.Command.ExportAll.Description",
                Id = "ExportAll"
            };

            // Wraps an existing command looked up by id instead of a local action. It is refreshed
            // together with the export commands whenever SelectedItems changes.
            ExportActivityLogsCommand = new UICommand((ICommand)GetCommand("MenuAndToolBar.ExportActivityLog.ExportSelected"),
                () => IsImportExportEnabled)
            {
                LabelKey = "String.ClientList.Command.ExportActivityLogs.Label",
                DescriptionKey = "String.ClientList.Command.ExportActivityLogs.Description",
                Id = "ExportActivityLogs"
            };

            ImportCommand = new UICommand(
                ExecuteImport,
                CanExecuteImport,
                () => IsImportExportEnabled)
            {
                LabelKey = "String.ClientList.Command.Import.Label",
                DescriptionKey = "String.ClientList.Command.Import.Description",
                Id = "Import"
            };

            // A plain RelayCommand with no can-execute check. OpenSession applies its own checks
            // when it runs.
            OpenSessionCommand = new RelayCommand(OpenSession);
        }

        protected override void RegisterConditions()
        {
            base.RegisterConditions();
            // The named conditions only read flags kept by the selection code, so they never
            // recompute selection state themselves.
            RegisterCondition("HcpSelectedClients", HcpSelectedClients);
            RegisterCondition("ClientsAvailable", ClientsAvailable);
            RegisterCondition("HcpEditingClient", (c) => IsInEditMode);
            RegisterCondition("HcpClientOrSessionSelected", HasSingleClientOrSessionSelected);
        }



        public override bool ConfirmClosing(string[] statesToEnter)
        {
            // Closes without a prompt when not editing, or when the edited client is unchanged. A
            // null clientToEdit in edit mode gives null here, which is not false, so the checks
            // below still run.
            if (!IsInEditMode || clientToEdit?.IsDataChanged == false)
            {
                return base.ConfirmClosing();
            }

            if (CanExecuteSaveClient())
            {
                // Set only by the Cancel action. It is read right after RequestConfirmation
                // returns, so only a Cancel invoked before that return keeps the view open.
                bool canClose = true;

                // Get text keys for exit, don't need too much complexity given unlikely to want to change dependant on state
                String exitTextKey = statesToEnter.Any(s => new[] { "End", "EndGroup" }.Contains(s)) ? "String.ClientList.Confirmation.Save.ExitMessage" : "String.ClientList.Confirmation.Save.Message";

                // handle commands with lambdas to allow correct closing to occur
                confirmationService.Value.RequestConfirmation(
                    new Dictionary<string, Action>
                    {
                        ["Cancel"] = () => canClose = false,
                        ["No"] = ExecuteCancel,
                        ["Yes"] = ExecuteSaveClient
                    },
                    "String.ClientList.Confirmation.Save.Title",
                    exitTextKey,
                    Severity.Warning);

                if (canClose)
                {
                    return base.ConfirmClosing();
                }
            }
            else
            {
                // Data that cannot be saved, such as a missing required field or an invalid date,
                // is dropped without a prompt.
                return base.ConfirmClosing();
            }

            return false;
        }

        public override string HelpId => "Help.1_Client_ClientList";

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // Releases the list after the base cleanup has run.
            ClientsList.Uninitialize();
        }

        // Returning true keeps this instance alive in its region instead of letting the region
        // drop it when deactivated.
        public bool KeepAlive => true;

        public bool IsActive
        {
            get => isActive;
            set
            {
                // A repeated value returns here, so the event and the activation steps run only on
                // real changes.
                if (isActive == value)
                {
                    return;
                }
                isActive = value;
                IsActiveChanged(this, EventArgs.Empty);

                // Deactivation only raises the event. Everything below runs on activation.
                if (!value)
                {
                    return;
                }

                // Undoes the CanSelect = false that OpenSession sets before it navigates away.
                CanSelect = true;

                // A leftover search is cleared and the list is re-filtered with an empty string on
                // each return to the view.
                if (!string.IsNullOrEmpty(SearchText))
                {
                    SearchText = string.Empty;
                    ExecuteSearch();
                }

                if (SelectedItems != null)
                {
                    // workaround because we need clear selection of listbox
                    // in order to update NumberOfOfficeSessions
                    var selection = SelectedItems;
                    UpdateSelectedItems(null);
                    UpdateSelectedItems(selection);
                }
            }
        }

        public bool IsInteractive
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        // Initialised with a no-op handler, so IsActive can raise it without a null check.
        public event EventHandler IsActiveChanged = (_, _) => { };

        // Returns false while an existing client is open in edit mode with no changes. Otherwise
        // it returns true whenever saving isn't possible, including when there is no client to
        // edit.
        private bool DoShowRequiredFieldsInformation()
        {
            if (IsUnchangedEditMode())
            {
                return false;

            }

            return !CanExecuteSaveClient();
        }

        private void Details_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change inside the client's details may change whether it can be saved, so the
            // flag is recomputed.
            ShowRequiredFieldsInformation = DoShowRequiredFieldsInformation();
        }

        /// <summary>
        /// Revert any selection and go into edit mode with a new client
        /// </summary>
        private void ExecuteNewClient()
        {
            // Clearing the single selection also clears the active session and the current client
            // id before the blank client is created.
            SelectedItem = null;
            EditClientCommand.Refresh(); // workaround for command not being refreshed correctly, since manual refresh must be forced
            // Handlers move from the previous editable client to the new one, so the old copy no
            // longer drives the flags.
            if (clientToEdit != null)
            {
                clientToEdit.PropertyChanged -=
                    RequiredFieldChanged;
                clientToEdit.Details.PropertyChanged -= Details_PropertyChanged;
            }
            clientToEdit = new EditableClientData(fittingSupport.Value.Connection,
                officeClientManager,
                officeSessionManager,
                fittingSessionManager,
                sortingService);
            clientToEdit.PropertyChanged +=
                RequiredFieldChanged;
            clientToEdit.Details.PropertyChanged += Details_PropertyChanged;
            ShowRequiredFieldsInformation = DoShowRequiredFieldsInformation();
            EnterEditing(true);
        }

        private void RequiredFieldChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only a MissingFields change refreshes the save command, but every property change
            // recomputes the hint flag.
            if (propertyChangedEventArgs.PropertyName == nameof(EditableClientData.MissingFields))
            {
                SaveClientCommand.Refresh();
            }
            ShowRequiredFieldsInformation = DoShowRequiredFieldsInformation();
        }

        private bool CanExecuteNewClient()
        {
            return true;
        }

        /// <summary>
        /// Sets <see cref="ClientListViewModel"/> into editMode
        /// </summary>
        private void ExecuteEditClient()
        {
            // Set before anything else, so SelectedClient keeps returning the list's client while
            // the editable copy is built from it, and the refreshed delete command reads as
            // disabled.
            enteringEditClientMode = true;
            DeleteSelectionCommand.Refresh();

            if (clientToEdit != null)
            {
                clientToEdit.PropertyChanged -=
                    RequiredFieldChanged;
                clientToEdit.Details.PropertyChanged -= Details_PropertyChanged;
            }
            // Built from the list client's office data. SelectedClient must be non-null here,
            // which CanExecuteEditClient requires.
            clientToEdit = new EditableClientData(SelectedClient.OfficeClientData,
                fittingSupport.Value.Connection,
                officeClientManager,
                officeSessionManager,
                fittingSessionManager,
                sortingService);
            clientToEdit.PropertyChanged +=
                RequiredFieldChanged;
            clientToEdit.Details.PropertyChanged += Details_PropertyChanged;
            ShowRequiredFieldsInformation = DoShowRequiredFieldsInformation();
            EnterEditing(false);
        }

        private bool IsUnchangedEditMode()
        {
            if (clientToEdit == null)
            {
                return false;
            }

            // True only for an existing client opened for editing and not yet changed. A new
            // client never counts as unchanged.
            return !clientToEdit.IsDataChanged && IsInEditMode && !isAddingNewClient;
        }

        private bool CanExecuteEditClient()
        {
            // selectedClients counts distinct clients, so two sessions of the same client still
            // allow editing, while sessions of two clients do not.
            return SelectedItem != null && SelectedClient != null && !SelectedClient.IsRemoved &&
                   selectedClients is { Count: 1 };
        }

        /// <summary>
        /// Deletes the client currently selected in <see cref="ClientsList"/>
        /// </summary>
        private async void ExecuteDeleteSelection()
        {
            // Times the whole removal. The using statement accepts a null resource, so nothing is
            // timed when logging is absent.
            using (Logging?.CreatePerformanceSensor("UI:Office:RemoveClients", null))
            {
                // remember current selection
                var selectedObjects =
                    ClientsList.SelectedItems?.Cast<object>().ToList() ?? new List<object>();

                var sessions = selectedObjects.OfType<ISessionData>().ToList();
                var allSessions = sessions.Count > 0 && selectedObjects.All(c => c is ISessionData);
                var allClients = selectedClients.Count > 0 && selectedObjects.All(c => c is IClientData);

                // Declining the dialog, or an empty selection, returns before anything is changed
                // or logged.
                if (!ConfirmRemovingClientOrSessions(selectedObjects))
                {
                    return;
                }

                // Sessions are removed only when every selected item is a session and all belong
                // to one client.
                if (allSessions && selectedClients.Count == 1)
                {
                    // Sessions already marked removed are excluded, so they are neither logged nor
                    // removed again.
                    var sessionIds = sessions.Where(i => !i.IsRemoved).Select(c => c.OfficeSessionId).ToArray();

                    // The sessions are marked removed in the list right away. OnSessionRemoved
                    // resets this marking when the removal event arrives.
                    ClientsList.SetIsRemovedForSelectedSessions(true);

                    var client = selectedClients.Single();

                    officeLoggingDataManager.Value.AddHipaaActivityLog(client.ClientId, sessionIds,
                        OfficeHipaaActivityType.DeleteSession); // the log names the removed sessions as deleted sessions (242 holds no DeleteClientSubHistory)

                    // The method resumes after the await, then reselects the parent client so its
                    // remaining sessions stay in view.
                    await this.officeSessionManager.Value.RemoveSessionsAsync(sessionIds);

                    SelectedItem = client;
                }
                else if (allClients)
                {
                    // The current client id is dropped before removal, so no removed client stays
                    // current.
                    if (fittingSupport.Value.ClientId != null)
                    {
                        fittingSupport.Value.ClientId = null;
                    }

                    var clientIds = selectedClients.Where(i => !i.IsRemoved).Select(c => c.ClientId).ToArray();

                    // One activity log entry is written per client that isn't already removed.
                    clientIds.ForEach(id => officeLoggingDataManager.Value.AddHipaaActivityLog(id,
                        OfficeHipaaActivityType.DeleteClient));

                    officeClientManager.Value.RemoveClient(clientIds);

                    // Clients are marked removed first, then dropped from the list, and then both
                    // selection paths are cleared.
                    ClientsList.MarkSelectedClientsAsRemoved();
                    ClientsList.RemoveSelectedClients();
                    UpdateSelectedItems(null);
                    SelectedItem = null;
                }

                // Either branch is followed by the same refresh, so selectedClients and the
                // bindings match the list after the removal.
                UpdateSelectedClients();

                RaisePropertyChanged(nameof(SelectedItems), nameof(ExecuteDeleteSelection));
                RaisePropertyChanged(nameof(SelectedItem), nameof(ExecuteDeleteSelection));

                RefreshSelectedClient();
            }
        }

        private bool ConfirmRemovingClientOrSessions(IList<object> selectedItems)
        {
            // An empty or null selection returns false without showing any dialog.
            if (selectedItems == null || !selectedItems.Any()) { return false; }

            string suffix;

            // The suffix picks both the title and message keys. A single session gives
            // "OneSession", and a single client gives "OneClient", or "ClientsAndSessions" when it
            // has children.
            if (selectedItems.Count == 1)
            {
                if (selectedItems[0] is ISessionData)
                {
                    suffix = "OneSession";
                }
                else
                {
                    suffix = ((IClientData)selectedItems[0]).HasChildren ? "ClientsAndSessions" : "OneClient"; // special case for deletion of one Client with children
                }
            } else if (selectedItems.All(c => c is ISessionData))
            {
                suffix = "MultipleSessions";
            }
            else if (selectedItems.All(c => c is IClientData))
            {
                // With 60 selected clients where only the 55th has sessions, none of the first 50
                // has children, so the dialog uses "MultipleClients".
                suffix = selectedItems.OfType<IClientData>().Take(50).Any(c => c.HasChildren) ? "ClientsAndSessions" : "MultipleClients";  // Handle a special case for deletion we count first 50 in the list for performance value.
            }
            else
            {
                // Any mix of clients and sessions uses the combined wording.
                suffix = "ClientsAndSessions";  
            }

            // construct suffixed Key/Title
            var messageKey = string.Format(CultureInfo.InvariantCulture, "String.ClientList.Confirmation.Delete.{0}.{1}", "Message", suffix);
            // For two clients without children this gives the message key
            // "String.ClientList.Confirmation.Delete.Message.MultipleClients" and the title key
            // "String.ClientList.Confirmation.Delete.Title.MultipleClients".
            var titleKey = string.Format(CultureInfo.InvariantCulture, "String.ClientList.Confirmation.Delete.{0}.{1}", "Title", suffix);

            bool doRemove = false;
            // Cancel maps to no action, so doRemove stays false unless the confirming action runs.
            var confirmationCommands = new Dictionary<string, Action> { { "Cancel", null } };

            // update titles, messages and dicts
            if (IsFeatureEnabled(FeatureName.ClientDataImportExport))
            {
                confirmationCommands.Add("Delete", () => doRemove = true);
                // With the feature on, the title key gets ".Question" appended, and "Delete" is
                // the primary command.
                titleKey += ".Question";
                confirmationService.Value.Builder()
                    .WithTitleAndContentKeys(titleKey, messageKey)
                    .WithSeverity(Severity.Warning)
                    .WithCommands(confirmationCommands)
                    .MakePrimary("Delete")
                    .ShowModal(); // Modal because continuing may delete the client which would pull the ground off the Genie view being used in the manager view
            }
            else
            {
                confirmationCommands.Add("Yes", () => doRemove = true);
                confirmationService.Value.RequestConfirmation(confirmationCommands, titleKey, messageKey, Severity.Warning);
            }

            // Reflects only a confirming action invoked before this line, the same pattern
            // ConfirmClosing relies on.
            return doRemove;
        }

        /// <returns>True if we are not in edit mode with an active unsaved new client</returns>
        private bool CanExecuteDeleteSelection() =>
            !this.enteringEditClientMode
            && !IsInEditMode
            && (SelectedItem is IHierarchicalItem || ClientsList.SelectedItems?.OfType<IClientData>().Any() == true);

        private void ExecuteSaveClient()
        {
            // The editable copy saves itself. What follows only logs and updates the list and
            // selection.
            clientToEdit.SaveClient();

            if (isAddingNewClient)
            {
                officeLoggingDataManager.Value.AddHipaaActivityLog(clientToEdit.ClientId,
                    OfficeHipaaActivityType.CreateClient); // 242: AddClient is CreateClient (a client created)
                // The expanded client that was selected before adding is collapsed, whether it was
                // selected directly or through one of its sessions.
                if (previousSelectedItem is ISessionData { Parent.IsExpanded: true } sessionData)
                {
                    sessionData.Parent.IsExpanded = false;
                }
                else if (previousSelectedItem is IClientData { IsExpanded: true } clientData)
                {
                    clientData.IsExpanded = false;
                }
                // Clearing these makes ExitEditing reset the selection instead of restoring the
                // one from before adding.
                previousSelectedItem = null;
                previousSelectedItems = null;
            }
            else
            {
                officeLoggingDataManager.Value.AddHipaaActivityLog(clientToEdit.ClientId,
                    OfficeHipaaActivityType.UpdateClient); // 242: ChangeClient is UpdateClient (the client data updated)
                // For an edit, the list's client is reloaded and its expanded children are
                // refreshed, so the tree shows the saved data.
                ClientsList.SelectedClient.Refresh();
                ClientsList.RefreshExpandedItem(ClientsList.SelectedClient);
            }

            // Clear any search after saving and cleanup/refresh sorting order
            SearchText = string.Empty;
            ExecuteSearch();
            ExitEditing();
        }

        private bool CanExecuteSaveClient()
        {
            // Both conditions are needed, because the birthdate is typed into the separate
            // Birthdate object.
            return (clientToEdit?.CanBeSaved ?? false) && this.Birthdate.IsDateValid;
        }

        private void ExecuteDiscardChanges()
        {
            ExitEditing();
        }

        private bool IsDiscardAvailable()
        {
            // Discarding applies only to an existing client. A new client can only be saved or
            // cancelled.
            return IsInEditMode && !isAddingNewClient;
        }

        private bool CanExecuteDiscardChanges()
        {
            // Also true when the typed birthdate changed and is invalid, even if no field of the
            // client changed.
            return clientToEdit != null && (clientToEdit.IsDataChanged || (Birthdate.DateStringChanged && !Birthdate.IsDateValid));
        }

        private void ExecuteCancel()
        {
            ExitEditing();
        }

        private bool CanExecuteCancel()
        {
            // For an existing client with changes, Discard is available and Cancel is not. For a
            // new client, Cancel is always available.
            return !IsDiscardAvailable() || !CanExecuteDiscardChanges();
        }

        private void EnterEditing(bool isNewClient)
        {
            isAddingNewClient = isNewClient;

            // A new client starts with an empty selection, and the old selection is stashed for
            // restoring.
            if (isAddingNewClient)
            {
                // ApplyMultipleSelection selected item to NULL to access edited Client
                previousSelectedItems = SelectedItems?.Cast<object>();
                previousSelectedItem = SelectedItem;
                UpdateSelectedItems(null);
            }
            else
            {
                // An edit narrows the selection to the edited client, and that client is also what
                // ExitEditing restores.
                var selectedItems = new List<object> { SelectedClient };
                previousSelectedItems = new List<object>() { SelectedClient };
                previousSelectedItem = SelectedClient;
                UpdateSelectedItems(selectedItems);
            }
            previousShowDetails = ShowDetails;
            if (!ShowDetails)
            {
                ShowDetails = true;
            }
            IsInEditMode = true;
            // This must be cleared before RefreshSelectedClient, so SelectedClient switches to the
            // editable copy and Birthdate is initialised from it.
            enteringEditClientMode = false; // we have now entered into editmode so can turn this off
            RefreshSelectedClient();
        }

        // Reads clientToEdit without a null check, so callers run it only while a client is being
        // edited.
        private void ExitEditing()
        {
            // remove listeners for changes to flipping requiredinfofields flag
            clientToEdit.PropertyChanged -= RequiredFieldChanged;
            clientToEdit.Details.PropertyChanged -= Details_PropertyChanged;
            // Restores the stashed selection. A null stash, as after saving a new client, clears
            // the selection.
            UpdateSelectedItems(previousSelectedItems?.ToList());
            if (ShowDetails != previousShowDetails)
            {
                ShowDetails = previousShowDetails;
            }
            // Edit mode ends before RefreshSelectedClient, so SelectedClient reads the list's
            // client again.
            IsInEditMode = false;
            isAddingNewClient = false;

            RefreshSelectedClient();
        }

        private void ExecuteSearch()
        {
            // An empty string is passed as well. Activation, save and migration use it to reset
            // the filter.
            ClientsList.FilterClients(SearchText);
        }

        private bool CanExecuteSearch()
        {
            return true;
        }

        private void ExecuteExport()
        {
            ((ICommand)GetCommand("MenuAndToolBar.ExportClients.ExportSelected"))?.Execute(null);
        }

        private bool CanExecuteExport()
        {
            // Enabled when the selection touches at least one client, directly or through a
            // session.
            return selectedClients is not null && selectedClients.Any();
        }

        private void ExecuteExportAll()
        {
            ((ICommand)GetCommand("MenuAndToolBar.ExportClients.ExportAll"))?.Execute(null);
        }

        private bool CanExecuteExportAll()
        {
            // Checks the list's current items, so it follows the active filter and removals.
            return ClientsList.Items.Any();
        }

        private void ExecuteImport()
        {
            ((ICommand)GetCommand("MenuAndToolBar.ImportClients"))?.Execute(null);
        }

        private bool CanExecuteImport()
        {
            return true;
        }

        /// <summary>
        /// Actions to perform when opening a session
        /// </summary>
        protected virtual void OpenSession()
        {
            // Returns when the selection is not a single client or session, or when the selected
            // session is removed or legacy.
            if (!hasSingleClientOrSessionSelected ||
                SelectedSession is { IsRemoved: true } or { IsLegacy: true })
            {
                return;
            }

            if (EvaluateCondition("QuickToolsEnabledForClient"))
            {
                // QuickTools might bypass a FineTuneSessionView
                viewController.Value.ActivateView("QuickToolsConfirmationDialogView");
            }
            else
            {
                // Selection is blocked while navigating away, and the next activation re-enables
                // it. The QuickTools path leaves selection enabled.
                CanSelect = false;
                performanceAreasLogging.Value.OnChangingStep("Client", "To_OpenSessionAtAppropriateStep");
                ((ICommand)GetCommand("To_OpenSessionAtAppropriateStep")).Execute(null);
            }
        }

        private void OnClientSummaryReadyEvent(ClientSummaryReadyEvent data)
        {
            using var _ = this.Log().CreatePerformanceSensor("EventHandler", "ClientSummaryReadyEvent+ClientListViewModel");

            var connection = fittingSupport.Value.Connection;
            // Only summaries for the current connection are added, but the received count below
            // includes every summary in the event.
            var clients = data.ClientSummaries
                .Where(officeClientSummary => officeClientSummary.ClientId.ConnectionKey == connection)
                .Select(officeClientSummary => new ClientData(officeClientSummary, connection,
                    officeClientManager, officeSessionManager, fittingSessionManager, sortingService))
                .ToList();

            ClientsList.AddRange(clients);
            // Runs for every batch. It acts only once, when the batch holds the current client.
            SelectInitialClientAndSession(clients);

            // With 120 clients in the repository and 100 received, 100 < 120, so another 100 are
            // requested at offset 100. A second event of 20 makes the count 120 and ends the
            // chain.
            numberOfClientsReceived += data.ClientSummaries.Length;

            // The load continues as a chain: each summary event asks for the next batch until the
            // received count reaches the total read at start. If an event arrives with zero
            // summaries, the chain stops.
            if (numberOfClientsReceived < numberOfClientsInRepository && data.ClientSummaries.Length > 0)
            {
                RequestSomeClients(connection, GetNextBatchCount());
            }
        }

        private int GetNextBatchCount()
        {
            // repeated last batch size if we have reached the max group count
            int batchCount;

            // The size class depends on the total read at start. After the last entry of an array,
            // that entry repeats, so a large repository keeps asking for 500.
            if (numberOfClientsInRepository < 200)
            {
                batchCount = clientBatchGroup < clientsBatchCountSmall.Length ? clientsBatchCountSmall[clientBatchGroup] : clientsBatchCountSmall[^1];
            }
            else
            {
                batchCount = clientBatchGroup < clientsBatchCountLarge.Length ? clientsBatchCountLarge[clientBatchGroup] : clientsBatchCountLarge[^1];
            }

            // Advances even once past the last array entry, which the length check above handles.
            clientBatchGroup++;

            return batchCount;
        }

        private void SelectInitialClientAndSession(IEnumerable<ClientData> clients)
        {
            var currentClient = fittingSupport.Value.ClientId;

            // Acts only when a client is already current, nothing is selected and this has not run
            // before.
            if (currentClient != null && !initialClientSessionSelected && SelectedItem == null)
            {
                var matchingClient = clients.FirstOrDefault(c => c.ClientId == currentClient);

                if (matchingClient != null)
                {
                    // Set before the selection is queued, so later batches don't queue it again.
                    initialClientSessionSelected = true;

                    // Queued through BeginInvoke at Normal priority instead of run inline. The
                    // client is selected, and expanded when it has sessions.
                    BeginInvoke(
                        () =>
                        {
                            UpdateSelectedItems(new List<object>() { matchingClient });

                            if (matchingClient.HasSessions)
                            {
                                matchingClient.IsExpanded = true;
                            }

                            RaisePropertyChanged(nameof(SelectedItems), nameof(SelectInitialClientAndSession));
                            RaisePropertyChanged(nameof(SelectedItem), nameof(SelectInitialClientAndSession));
                        }, DispatcherPriority.Normal);
                }
            }
        }

        private void OnSessionRemoved(SessionRemovedEvent e)
        {
            // If a session is removed, it is assumed that the corresponding client is changed too
            ClientsList.SetIsRemovedForSelectedSessions(false);
            var client = ClientsList.RemoveSessions(e.SessionIds);
            if (client != null)
            {
                // When the client's last session is gone, the open fitting session is closed.
                if (client.Sessions.Count == 0)
                {
                    fittingSessionManager.Value.CloseSession(fittingSupport.Value.SessionId);
                }

                // Refresh client info at GENIE since client-hierarchy was updated
                SelectedItem = client;
                UpdateSelectedItems(new List<object>() { client });
            }
        }

        private void OnSessionAdded(SessionAddedEvent e)
        {
            using var _ = this.Log().CreatePerformanceSensor("EventHandler", "SessionAddedEvent+ClientListViewModel");
            // Only the selected client is refreshed. Other clients show new sessions only when
            // reloaded.
            if (ClientsList.SelectedClient is ClientData client)
            {
                client.Refresh();
                ClientsList.RefreshExpandedItem(client);
            }
        }

        private void OnClientAdded(ClientAddedEvent e)
        {
            using var _ = this.Log().CreatePerformanceSensor("EventHandler", "ClientAddedEvent+ClientListViewModel");
            var clientIds = e.ClientIds;

            InsertClients(clientIds);
        }

        private void OnClientsMigrationFinished(ClientsMigrationFinished e)
        {
            // A null or empty migration result changes nothing, and the search is kept.
            if (e.MigratedClients is { } && e.MigratedClients.Any())
            {
                InsertClients(e.MigratedClients);
                if (!string.IsNullOrEmpty(SearchText))
                {
                    // Clear any search after migration and cleanup/refresh sorting order
                    SearchText = string.Empty;
                    ExecuteSearch();
                }
            }
        }

        private void InsertClients(IEnumerable<OfficeClientId> ids)
        {
            var newClients = new List<IClientData>();
            foreach (var clientId in ids)
            {
                // Refreshing with client fetch directly from Office
                var officeClientData = officeClientManager.Value.LoadClient(clientId);
                var client = new ClientData(officeClientData, fittingSupport.Value.Connection, officeClientManager, officeSessionManager, fittingSessionManager, sortingService);
                newClients.Add(client);
            }

            // Insert the new client but don't go into edit-mode
            ClientsList.AddRange(newClients);
            // All inserted clients become the selection. With more than one, UpdateSelectedItems
            // then drops the current client.
            UpdateSelectedItems(newClients);
        }

        private void UpdateSelectedItems(IList items)
        {
            // Reset any current selection
            if (items is null)
            {
                // Goes through the SelectedItems setter, so the CanSelect gate and all selection
                // side effects apply.
                SelectedItems = null;
                RaisePropertyChanged(nameof(SelectedItems), nameof(UpdateSelectedItems));
            }
            else
            {
                // Need to do things correctly for multiselects to update listviews etc
                SelectedItems = items;
                RaisePropertyChanged(nameof(SelectedItems), nameof(UpdateSelectedItems));

                // Queued through BeginInvoke at Normal priority. Counting uses the concrete
                // ClientData type, so only ClientData instances trigger the reset.
                BeginInvoke(
                () =>
                {
                    // independant of reason for multiselects always reset clientid once multiselect
                    if (items.OfType<ClientData>().Count() > 1 && fittingSupport.Value.ClientId is not null) // presummably can only need to clear if there was an id to clear
                    {
                        officeSessionManager.Value.ClearActiveSession(fittingSupport.Value.ClientId);
                        fittingSupport.Value.ClientId = null;
                        // The reset mirrors the SelectedItems setter's multi-client case, and also
                        // clears the active session.
                        ClientsList.SelectedClient = null;
                        RefreshSelectedClient();
                    }
                }, DispatcherPriority.Normal);
            }
        }

        private void OnClientRemoved(ClientRemovedEvent e)
        {
            // Only the list and its bindings are updated. The selection and the current client id
            // are left as they are.
            ClientsList.RemoveClients(e.ClientIds);
            RaisePropertyChanged(nameof(Items), nameof(OnClientRemoved));
        }

        private void RequestFirstGroupOfClients()
        {
            // Resets the batch index and offset, so a reload starts with the first batch size at
            // offset 0.
            clientBatchGroup = 0;
            var connection = fittingSupport.Value.Connection;
            numberOfClientsReceived = 0;

            var officeClientRepositorySummary = officeClientManager.Value.LoadClientRepositorySummary(connection);
            numberOfClientsInRepository = officeClientRepositorySummary.NumberOfClients;

            // An empty repository makes no request, so no summary events are awaited.
            if (numberOfClientsInRepository > 0)
            {
                RequestSomeClients(connection, GetNextBatchCount());
            }
        }

        private void RequestSomeClients(OfficeConnectionKey key, int batchCount)
        {
            // The offset is the number of summaries received so far, so each batch continues where
            // the previous one ended.
            officeClientManager.Value.RequestClientSummary(key, null, null, numberOfClientsReceived, batchCount);
        }

        private void ClearSelectedClient()
        {
            // Drops the list's client and the current id, but leaves the active office session as
            // it is.
            ClientsList.SelectedClient = null;
            fittingSupport.Value.ClientId = null;
            hasSingleClientOrSessionSelected = false;
        }

        private void OnSelectedItemCollapse(object sender, EventArgs e)
        {
            var client = ClientsList.SelectedClient;

            // Collapsing narrows the selection back to the list's selected client.
            UpdateSelectedItems(new List<IClientData>() { client });

            RefreshSelectedClient();
        }

        private void RaiseSelectedClientsChanged()
        {
            // An empty list is still published, so listeners learn that nothing is selected.
            var selected = new List<OfficeClientId>();

            if (selectedClients is not null)
            {
                selected.AddRange(selectedClients.Select(c => c.ClientId));
            }

            PublishEvent(new ClientsSelectionChangedEvent { SelectedClients = selected });

            // Kept for the HcpSelectedClients condition, which cannot compute it itself.
            anyClientSelected = selected.Count > 0;
        }

        private bool ClientsAvailable(object arg)
        {
            // Counts the list's current items, so an active filter affects the result.
            return Items.Count > 0;
        }

        private bool HcpSelectedClients(object arg)
        {
            return anyClientSelected;
        }

        private void OnDateChanged(object sender, EventArgs e)
        {
            // Outside edit mode, date changes come from RefreshSelectedClient initialising
            // Birthdate, and they are not copied back.
            if (!IsInEditMode)
            {
                return;
            }

            if (clientToEdit != null)
            {
                // Keeps the editable client's birthdate in step with the separate date control.
                clientToEdit.Birthdate = Birthdate.DateValue;
            }
        }

        private void RefreshSelectedClient()
        {
            // A null SelectedClient passes null, which initialises Birthdate with no date.
            RaisePropertyChanged(nameof(SelectedClient), nameof(RefreshSelectedClient));
            DateTime? birthDate = null;
            if (SelectedClient != null)
                birthDate = SelectedClient.Birthdate;

            Birthdate.Initialize(birthDate);

            // Recomputed here because SelectedClient or edit mode may have changed.
            ShowRequiredFieldsInformation = DoShowRequiredFieldsInformation();

            RaiseSelectedClientsChanged();
        }

        /// <summary>
        /// Dummy Property to refresh Commans CanExecute
        /// </summary>
        private void RefreshSelectedItemsChanged()
        {
            SelectedItemsChanged = true;
            SelectedItemsChanged = false;
        }

        private bool HasSingleClientOrSessionSelected(object arg)
        {
            // Returns the flag kept by the SelectedItems setter and ClearSelectedClient. The
            // argument is ignored.
            return hasSingleClientOrSessionSelected;
        }
    }
}
