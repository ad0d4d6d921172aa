namespace Galmeria.Phoenix.GenieViews.CommunicationMediumPreferences {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using Galmeria.Phoenix;
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.Application.ApplicationCore;
	using Galmeria.Phoenix.ApplicationService;
	using Galmeria.Phoenix.BusinessLogic;
	using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
	using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
	using Galmeria.Phoenix.CommonUI;
	using Galmeria.Phoenix.CommonUI.Preferences;
	using Galmeria.Phoenix.CommonUI.Support;
	using Galmeria.Phoenix.CommonUI.Support.CommunicationDevices;
	using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core.Utilities;
	using Galmeria.Phoenix.GenieViews.Preferences;
	using IPhoenixMediumFullScanSupport = CommonUI.Support.IMediumFullScanSupport;

	/// <summary>
	/// ViewModel to manage the preferences related to the communication medium.
	/// </summary>
	[Export(typeof(CommunicationMediumPreferencesViewModel), IsSingleton = false)]
	public class CommunicationMediumPreferencesViewModel : PreferencePanelViewModelBase, IOverlayTabControlContent, ILoggable {
		private readonly Lazy<IProvideFittingSession> provideFittingSession;
		private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
		private readonly Lazy<ITelririaProgrammerManager> telririaProgrammerManager;
		private readonly Lazy<IConfirmationService> confirmationService;
		private readonly Lazy<ICommunicationMediumDetectionManager> communicationMediumDetectionManager;
		/// <summary>
		/// Guards isCleaned so that CleanupAfterClosing and IsBusy never interleave. IsBusy reads
		/// the subcommands, which must not happen once cleanup has started.
		/// </summary>
		private readonly object cleanupLock = new object();
		private bool isCommitting;
		private bool changesCommitted;
		private bool showOverlay;
		private CommunicationMediumData[] lastChoices;
		private bool detectionOnInit;
		private bool isCleaned;

		/// <summary>
		/// The path and name the CommunicationMediumData preferences is stored as.
		/// </summary>
		private readonly PreferencePath availableMediumsPreferencePath = new PreferencePath { Category = "CommunicationMedium", Element = "AvailableMediums" };
		/// <summary>
		/// The path and name the SelectedMedium preferences is stored as.
		/// </summary>
		private readonly PreferencePath selectedMediumPreferencePath = new PreferencePath { Category = "CommunicationMedium", Element = "SelectedMedium" };
		/// <summary>
		/// The logging object to log to FitSessionLog.
		/// </summary>
		private readonly Lazy<ILogging<CommunicationMediumPreferencesViewModel>> logging;
		/// <summary>
		/// Gets the logging object to log to FitSessionLog.
		/// </summary>
		public ILogging Logging => logging?.Value;
		/// <summary>
		///  Provides information about all ongoing detections of Medium(Communication Device)
		/// </summary>
		private readonly Lazy<IPhoenixMediumFullScanSupport> fullScanProvider;
		/// <summary>
		/// Provide information about how many sides are connected in current session  
		/// </summary>
		private readonly Lazy<IKnowConnectedSides> knowConnectedSides;
		/// <summary>
		/// Create an instance of the CommunicationMediumPreferences class.
		/// </summary>
		/// <param name="viewModelSupport">Support services, including the current fitting session.</param>
		/// <param name="remoteAssistanceStatus">The current state of remote assistance</param>
		/// <param name="preferenceManager">The preference manager for saving and loading preferences.</param>
		/// <param name="telririaProgrammerManager">The manager of preferences related to the communication medium for Telriria</param>
		/// <param name="confirmationService">Service for window messages</param>
		/// <param name="communicationMediumDetectionManager">The CommunicationMediumDetectionManager for Medium(CommunicationDevice) detection.</param>
		/// <param name="fullScanProvider">Provide information about all ongoing detections of communication devices</param>
		/// <param name="knowConnectedSides">Provide information about how many sides are connected in current session  </param>
		/// <param name="assemblyRegistry">The registry of viewmodels that can provide preferences.</param>
		/// <param name="logging">The logging object to log to FitSessionLog.</param>
		[ImportingConstructor]
		public CommunicationMediumPreferencesViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus, Lazy<ITelririaProgrammerManager> telririaProgrammerManager, Lazy<IConfirmationService> confirmationService, Lazy<ICommunicationMediumDetectionManager> communicationMediumDetectionManager, Lazy<IPhoenixMediumFullScanSupport> fullScanProvider, Lazy<IKnowConnectedSides> knowConnectedSides, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry, [Instance(IsOptional = true)]Lazy<ILogging<CommunicationMediumPreferencesViewModel>> logging = null)
			: base(viewModelSupport, preferenceManager, assemblyRegistry) {
			this.logging = logging;
			this.provideFittingSession = viewModelSupport.ProvideFittingSession;
			this.remoteAssistanceStatus = remoteAssistanceStatus;
			this.telririaProgrammerManager = telririaProgrammerManager;
			this.confirmationService = confirmationService;
			this.communicationMediumDetectionManager = communicationMediumDetectionManager;
			this.fullScanProvider = fullScanProvider;
			this.knowConnectedSides = knowConnectedSides;
		}

		/// <summary>
		/// This method is should be called before view model initialization 
		/// </summary>
		/// <param name="detectionOnInitialization"></param>
		public void SetDetectionOnInit(bool detectionOnInitialization) {
			// Read only in Initialize, so it must be set before Initialize to have any effect.
			this.detectionOnInit = detectionOnInitialization;
		}

		/// <summary>
		/// Gets a command for aborting Medium detection.
		/// </summary>
		public UICommand AbortDetectionCommand { get; private set; }

		/// <summary>
		/// Gets a command for detecting communication Medium.
		/// </summary>
		public UICommand DetectMediumCommand { get; private set; }

		/// <summary>
		/// Gets a command for selecting the communication Medium based on the button pressed.
		/// </summary>
		public UICommand SelectMediumCommand { get; private set; }

		/// <summary>
		/// Gets a message providing information to the user about why the preferences are overlaid.
		/// </summary>
		public string MessageKeyString { get; private set; }

		/// <summary>
		/// Gets or sets whether the tab reading ShowOverlay should be overlaid.
		/// Overlaid preferences are uneditable because of an ongoing remote assistance session.
		/// </summary>
		[ZENTATRAObsolete]
		public bool ShowOverlay {
			get { return showOverlay; }
			private set {
				if (value != this.showOverlay) {
					this.showOverlay = value;
					this.ShowOverlayChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Raised when the value of the <see cref="ShowOverlay"/> property is changed.
		/// </summary>
		public event EventHandler ShowOverlayChanged;

		/// <summary>
		/// Gets whether medium(Communication Device) detection is in progress or not. 
		/// </summary>
		public bool DetectionInProgress {
			get {
				return this.GetBackingValue<bool>();
			}
			private set {
				// The command states depend on this flag, so they are refreshed on every set.
				this.SetBackingValue(value);

				// Refresh relevant commands, for which their availability is affected by this property.
				this.AbortDetectionCommand.Refresh();
				this.DetectMediumCommand.Refresh();
				this.SelectMediumCommand.Refresh();
			}
		}

		/// <summary>
		/// Gets whether the data for displaying a list of available media is from preferences or detection.
		/// </summary>
		public bool DataIsFromPreferences {
			get {
				return this.GetBackingValue<bool>();
			}
			private set {
				this.SetBackingValue(value);
			}
		}

		/// <summary>
		/// Gets whether a new detection should be performed to the list of available media is populated
		/// when the page is visited the first time.
		/// </summary>
		public bool PerformDetectionToPopulateList {
			get {
				return this.GetBackingValue<bool>();
			}
			private set {
				this.SetBackingValue(value);
			}
		}

		/// <summary>
		/// Gets the detected medium count
		/// </summary>
		public int NumberOfMediumsDetected {
			get {
				return this.GetBackingValue<int>();
			}
			private set {
				this.SetBackingValue(value);
			}
		}

		public bool IsEnabled {
			get {
				return this.GetBackingValue<bool>();
			}
			private set {
				this.SetBackingValue(value);
			}
		}

		/// <summary>
		/// Initializes the CommunicationMediumPreferencesViewModel
		/// </summary>
		public override void Initialize() {
			base.Initialize();

			this.isCleaned = false;

			// The enabled and overlay states start from the current remote assistance state and
			// are then kept in step by OnRemoteAssistanceOnOffChanged.
			this.IsEnabled = this.remoteAssistanceStatus.Value.IsOff;
			this.ShowOverlay = !this.remoteAssistanceStatus.Value.IsOff;

			this.MessageKeyString = "String.Preferences.CommunicationMedium.OverlayForRemoteAssistance.Text";

			// Subscribe to events
			this.fullScanProvider.Value.MediumDetected += this.OnMediumDetected;
			this.fullScanProvider.Value.DetectionStarted += this.OnMediumDetectionStarted;
			this.fullScanProvider.Value.DetectionCompleted += this.OnMediumDetectionCompleted;
			this.fullScanProvider.Value.DetectionError += this.OnMediumDetectionError;
			this.fullScanProvider.Value.DetectionAborted += this.OnMediumDetectionAborted;

			// When the panel opens during a detection that is already running, it joins that
			// detection instead of starting another. The count reflects whatever the list holds at
			// this point.
			this.DetectionInProgress = this.fullScanProvider.Value.IsDetecting;
			if (this.DetectionInProgress) {
				this.DataIsFromPreferences = false;
				this.PerformDetectionToPopulateList = false;
				var medium = this.PreferenceCommands["CommunicationMedium"];
				this.NumberOfMediumsDetected = medium.Subcommands.Count;
			}
			else {
				// A new detection starts on open only if the caller asked for it and none is
				// running.
				if (this.detectionOnInit) {
					this.fullScanProvider.Value.Start();
				}
			}
		}

		/// <summary>
		/// Allow the view model (or commands referenced) to cleanup any resources.
		/// </summary>
		/// <remarks>
		/// Callers of this method must ensure that no methods are called on the instance afterwards.
		/// If the view model does not support cleanup, the method will not have an effect.
		/// </remarks>
		public override void CleanupAfterClosing() {
			lock (this.cleanupLock) {
				this.isCleaned = true;

				base.CleanupAfterClosing();

				// A running detection is aborted on close only if nothing was committed. After a
				// commit it is left to finish, and its results are no longer handled here because
				// the events are unsubscribed below.
				if (!this.changesCommitted && this.DetectionInProgress) {
					this.fullScanProvider.Value.Abort();
				}

				// Unsubscribe from events
				this.fullScanProvider.Value.MediumDetected -= this.OnMediumDetected;
				this.fullScanProvider.Value.DetectionStarted -= this.OnMediumDetectionStarted;
				this.fullScanProvider.Value.DetectionCompleted -= this.OnMediumDetectionCompleted;
				this.fullScanProvider.Value.DetectionError -= this.OnMediumDetectionError;
				this.fullScanProvider.Value.DetectionAborted -= this.OnMediumDetectionAborted;
			}
		}

		/// <summary>
		/// Adds commands to the preference panel for detecting and selecting communication Medium.
		/// </summary>
		protected override void AddCommands() {
			base.AddCommands();

			this.LoadPreferenceCommandsFromConfigurationFile("CommunicationMedium");

			this.AbortDetectionCommand = new UICommand(this.ExecuteAbortDetection, this.CanExecuteAbortDetection) {
				Id = "AbortDetection",
				LabelKey = "String.Preferences.CommunicationMedium.Command.AbortDetection.Label",
				DescriptionKey = "String.Preferences.CommunicationMedium.Command.AbortDetection.Description",
				GraphicKey = "SelectMedium"
			};
			this.Commands.Add(this.AbortDetectionCommand);

			this.DetectMediumCommand = new UICommand(this.ExecuteDetectCommunicationMedium, this.CanExecuteDetectCommunicationMedium) {
				Id = "DetectMedium",
				LabelKey = "String.Preferences.CommunicationMedium.Command.DetectMedium.Label",
				DescriptionKey = "String.Preferences.CommunicationMedium.Command.DetectMedium.Description",
				GraphicKey = "SelectMedium"
			};
			this.Commands.Add(this.DetectMediumCommand);

			this.SelectMediumCommand = new UICommand(this.ExecuteSelectCommunicationMedium, this.CanExecuteSelectCommunicationMedium) {
				Id = "SelectMedium",
				LabelKey = "String.Preferences.CommunicationMedium.Command.SelectMedium.Label",
				DescriptionKey = "String.Preferences.CommunicationMedium.Command.SelectMedium.Description",
				GraphicKey = "SelectMedium"
			};
			this.Commands.Add(this.SelectMediumCommand);

			// Create commands
			HierarchicalUICommand communicationMediumCommand = new HierarchicalUICommand();
			// The list is built from the saved devices, not from a scan, which is why
			// DataIsFromPreferences is set to true below.
			var availableMedias = this.GetPreference<CommunicationMediumData[]>(this.availableMediumsPreferencePath);
			foreach (var mediumData in availableMedias) {
				var medium = ProgrammingMediumDataToProgrammingMediaDevice(mediumData);
				var command = this.CreateCommunicationMediumCommand(medium);
				if (command != null) {
					communicationMediumCommand.Subcommands.Add(command);
				}
			}

			// Setup current selected Medium
			this.PreferenceCommands["CommunicationMedium"] = communicationMediumCommand;
			var currentMediumData = this.GetPreference<CommunicationMediumData>(this.selectedMediumPreferencePath);
			this.UpdateSelectedMedium(currentMediumData);

			this.NumberOfMediumsDetected = communicationMediumCommand.Subcommands.Count;

			// An empty saved list tells the view to detect on first visit.
			this.PerformDetectionToPopulateList = this.NumberOfMediumsDetected == 0;
			// The list is based on preferences
			this.DataIsFromPreferences = true;

			// Set initial preferences
			this.InitialSettings[this.availableMediumsPreferencePath] = availableMedias;
			this.InitialSettings[this.selectedMediumPreferencePath] = currentMediumData;
		}

		/// <summary>
		/// Subscribes to the events that this viewmodel is interested in.
		/// </summary>
		/// <remarks>
		/// Override this method to subscribe to events; be sure to call base.SubscribeToEvents() first.
		/// </remarks>
		protected override void SubscribeToEvents() {
			base.SubscribeToEvents();
			this.SubscribeToEvent<SelectedLocalCommunicationDeviceChangedEvent>(this.OnSelectedDeviceChanged);
			this.SubscribeToEvent<AvailableLocalCommunicationDevicesChangedEvent>(this.OnAvailableCommunicationDevicesChanged);
			this.SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(this.OnRemoteAssistanceOnOffChanged);
		}

		/// <summary>
		/// Unsubscribes from the events that this viewmodel is interested in.
		/// </summary>
		/// <remarks>
		/// Override this method to unsubscribe from events; be sure to call base.UnsubscribeFromEvents() first.
		/// </remarks>
		protected override void UnsubscribeFromEvents() {
			base.UnsubscribeFromEvents();
			this.UnsubscribeFromEvent<SelectedLocalCommunicationDeviceChangedEvent>(this.OnSelectedDeviceChanged);
			this.UnsubscribeFromEvent<AvailableLocalCommunicationDevicesChangedEvent>(this.OnAvailableCommunicationDevicesChanged);
			this.UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(this.OnRemoteAssistanceOnOffChanged);
		}

		/// <summary>
		/// Optional: Override this method if the viewmodel is in a busy state.
		/// </summary>
		/// <returns>True if the viewmodel is busy; otherwise false.</returns>
		public override bool IsBusy() {
			lock (this.cleanupLock) {
				// Once the panel is cleaned up it never reports busy, so closing cannot be held
				// up.
				if (this.isCleaned) {
					return false;
				}

				var subCommands = this.PreferenceCommands["CommunicationMedium"].Subcommands;
				// The comparison with true also covers a null Subcommands collection, which counts
				// as not busy.
				bool hasSelectionCommandsBusy = subCommands?.OfType<SelectCommunicationMediumCommand>().Any(c => c.IsBusy) == true;

				return base.IsBusy() || hasSelectionCommandsBusy;
			}
		}

		/// <summary>
		/// Gets the id of the help topic for this viewmodel.
		/// </summary>
		public override string HelpId {
			get { return "Help.32_MenuPreferences_ProgrammingDevice"; }
		}

		/// <summary>
		/// isCommitting is true only while base.Commit runs. The device-changed handlers check it
		/// and ignore the events this commit raises itself. changesCommitted stops
		/// CleanupAfterClosing from aborting a detection once the user has committed.
		/// </summary>
		public override void Commit(object transactionToken) {
			this.isCommitting = true;
			base.Commit(transactionToken);
			this.isCommitting = false;
			this.changesCommitted = true;
		}

		/// <summary>
		/// Detect the connected communication devices
		/// </summary>
		private void ExecuteDetectCommunicationMedium() {
			this.fullScanProvider.Value.Start();
		}

		/// <summary>
		/// Check if it is possible to initiate Medium detection.
		/// </summary>
		/// <returns>True if detection can be initiated.</returns>
		private bool CanExecuteDetectCommunicationMedium() {
			// We can't start detection while detection is already started..
			return !this.DetectionInProgress && !this.IsBusy();
		}

		/// <summary>
		/// Abort the connected communication devices
		/// </summary>
		private void ExecuteAbortDetection() {
			this.fullScanProvider.Value.Abort();
		}

		/// <summary>
		/// Check if it is possible to abort ongoing detections.
		/// </summary>
		/// <returns>true for ongoing detections</returns>
		private bool CanExecuteAbortDetection() {
			// Abort is offered only while a detection is running.
			return this.DetectionInProgress;
		}

		/// <summary>
		/// Selects the communication medium
		/// </summary>
		private void ExecuteSelectCommunicationMedium() {
			// Selecting a medium commits at once, with no transaction token, so the choice is
			// saved as soon as the button is used rather than waiting for the panel's own commit.
			var activeCommand = this.PreferenceCommands["CommunicationMedium"].SelectedSubcommand as SelectCommunicationMediumCommand;
			if (activeCommand == null) {
				return;
			}

			this.Log().Info("Selecting the {0} communication medium", activeCommand.Data.Medium);
			this.UpdateSelectedMedium(activeCommand.Data);

			this.Commit(null);
		}

		/// <summary>
		/// Check if it is possible to perform SelectCommunicationMedium.
		/// </summary>
		/// <returns>True if SelectCommunicationMedium can be performed.</returns>
		private bool CanExecuteSelectCommunicationMedium() {
			var communicationMediumCommand = this.PreferenceCommands["CommunicationMedium"];
			if (communicationMediumCommand != null) {
				// Selection needs a checked item whose firmware is not outdated.
				return communicationMediumCommand.Subcommands.OfType<SelectCommunicationMediumCommand>().Any(choice => choice.IsChecked && !choice.Data.IsFirmwareOutdated);
			}

			return false;
		}

		/// <summary>
		/// Invoked when the medium(Communication Device) detection is started.
		/// </summary>
		/// <param name="sender">The instance that raised the event.</param>
		/// <param name="e">Event arguments.</param>
		public void OnMediumDetectionStarted(object sender, EventArgs e) {
			// Detection events may arrive off the UI thread, so the work is queued to the
			// dispatcher. The isCleaned check is needed because a callback queued before cleanup
			// can still run after the panel has closed.
			this.BeginInvoke((Action)(() => {
				if (this.isCleaned) {
					return;
				}

				this.DetectionInProgress = true;
				this.DataIsFromPreferences = false;
				this.PerformDetectionToPopulateList = false;

				// The list is cleared, so the count restarts at 0 as results arrive.
				var medium = this.PreferenceCommands["CommunicationMedium"];

				// Save current selections, because they could have been set the user
				this.lastChoices = medium.Subcommands.OfType<SelectCommunicationMediumCommand>().Select(selectionCommand => selectionCommand.Data).ToArray();
				medium.SelectedSubcommand = null;
				medium.Subcommands.Clear();

				// Clear out old list
				this.NumberOfMediumsDetected = 0;
			}));
		}

		/// <summary>
		/// Invoked when the medium(Communication Device) detection action has detected available devices.
		/// </summary>
		/// <param name="sender">The instance that raised the event.</param>
		/// <param name="programmingMediums">The available programmingMediums that was detected.</param>
		public void OnMediumDetected(object sender, ProgrammingMediumDevice[] programmingMediums) {
			this.BeginInvoke((Action)(() => {
				if (this.isCleaned) {
					return;
				}

				// A detected device with a blank serial number takes the serial of the last known
				// choice of the same medium type. If two earlier choices share a type, the first
				// one wins.
				programmingMediums.Where((medium) => string.IsNullOrWhiteSpace(medium.SerialNumber)).ForEach<ProgrammingMediumDevice>((medium) => {
					var lastChoice = this.lastChoices?.FirstOrDefault((choice) => choice.Medium == medium.CommunicationMediumDescription.Medium);
					if (lastChoice != null) {
						medium.SerialNumber = lastChoice.SerialNumber;
					}
				});

				var newCommands = programmingMediums.Select<ProgrammingMediumDevice, SelectCommunicationMediumCommand>(this.CreateCommunicationMediumCommand).Where(x => x != null).ToList();

				// Update available medium(Communication Device) list
				var medium = this.PreferenceCommands["CommunicationMedium"];

				// Save current selections, because they could have been set the user
				var checkedMediumData = medium.Subcommands.OfType<SelectCommunicationMediumCommand>().FirstOrDefault(subCommand => subCommand.IsChecked)?.Data;

				// The whole list is replaced on every MediumDetected event, so each event must
				// carry the full current result, not just the new devices.
				medium.Subcommands.Reset(newCommands);

				this.NumberOfMediumsDetected = medium.Subcommands.Count;

				var detectionResult = medium.Subcommands.OfType<SelectCommunicationMediumCommand>().Select(selectionCommand => selectionCommand.Data).ToArray();
				this.SetPreference(detectionResult, this.availableMediumsPreferencePath);

				// Update selection according to user, preferences or default
				var defaultChoice = this.PreferenceManager.GetPreference<CommunicationMediumData>(this.selectedMediumPreferencePath);
				if (newCommands.Any(subCommand => subCommand.IsBasedOn(defaultChoice))) {
					this.UpdateSelectedMedium(defaultChoice);
				}

				if (checkedMediumData != null) {
					var selectedCommand = newCommands.FirstOrDefault(subCommand => subCommand.IsBasedOn(checkedMediumData));
					if (selectedCommand != null) {
						this.SetCurrentChoice(selectedCommand);
					}
				}
			}));
		}

		/// <summary>
		/// Invoked when the medium(Communication Device) Detection is completed
		/// </summary>
		/// <param name="sender">The instance that raised the event.</param>
		/// <param name="e">Event arguments.</param>
		public void OnMediumDetectionCompleted(object sender, ProgrammingMediumDevice[] e) {
			this.BeginInvoke((Action)(() => {
				if (this.isCleaned) {
					return;
				}

				this.CleanUpAfterDetection();
			}));
		}

		/// <summary>
		/// Invoked when the medium(Communication Device) Detection Aborted
		/// </summary>
		/// <param name="sender">The instance that raised the event.</param>
		/// <param name="e">Event arguments.</param>
		public void OnMediumDetectionAborted(object sender, EventArgs e) {
			this.BeginInvoke((Action)(() => {
				if (this.isCleaned) {
					return;
				}

				this.CleanUpAfterDetection();
			}));
		}

		/// <summary>
		/// Invoked when the medium(Communication Device) detection errored while detecting the devices
		/// </summary>
		/// <param name="sender">The instance that raised the event.</param>
		/// <param name="errorInfo">Error info related to errors in medium detection.</param>
		public void OnMediumDetectionError(object sender, MediumDetectionErrorInfo errorInfo) {
			this.BeginInvoke((Action)(() => {
				if (this.isCleaned) {
					return;
				}

				// The state is reset before the dialog is shown, so the commands are usable again
				// even while the warning is open.
				this.CleanUpAfterDetection();

				var message = "String.Preferences.CommunicationMedium.Warning." + errorInfo.ErrorCode.ToString();

				// The warning has a single Ok choice with no action. The message key is built from
				// the error code, so each code needs its own string resource.
				var confirmationChoices = new Dictionary<string, Action> { { "Ok", () => { } } };
				this.confirmationService.Value.RequestConfirmation(confirmationChoices, "String.Confirmation.Title.Warning", message, true);
			}));
		}

		/// <summary>
		/// Invoked when the selected communication device is changed.
		/// </summary>
		/// <param name="e">Event arguments containing the selected device.</param>
		private void OnSelectedDeviceChanged(SelectedLocalCommunicationDeviceChangedEvent e) {
			// External selection changes are ignored while the panel is busy or committing, so
			// they do not overwrite a choice in progress.
			if (this.isCleaned || this.IsBusy() || this.isCommitting) {
				return;
			}

			this.UpdateSelectedMedium(e.SelectedDevice);

			// The externally chosen device becomes the new baseline as well as the stored value.
			this.InitialSettings[this.selectedMediumPreferencePath] = e.SelectedDevice;
			this.SetPreference(e.SelectedDevice, this.selectedMediumPreferencePath);

			this.RefreshCommands();
		}

		/// <summary>
		/// Invoked when the available communication devices is changed.
		/// </summary>
		/// <param name="e">Event arguments containing the available devices.</param>
		private void OnAvailableCommunicationDevicesChanged(AvailableLocalCommunicationDevicesChangedEvent e)
		{
			using (this.Log().CreatePerformanceSensor("EventHandler", nameof(AvailableLocalCommunicationDevicesChangedEvent) + "+" + nameof(CommunicationMediumPreferencesViewModel)))
			{
				// The list is not rebuilt while any device can retry a firmware upgrade.
				// Rebuilding would replace the command that holds that retry state.
				if (this.isCleaned || this.IsBusy() || isCommitting || IsFirmwareRetryLockOn())
				{
					return;
				}

				var medium = this.PreferenceCommands["CommunicationMedium"];

				// Save current selection, because the detection might have changed it
				var checkedMediumData = medium.Subcommands
					.OfType<SelectCommunicationMediumCommand>()
					.FirstOrDefault(subCommand => subCommand.IsChecked)?.Data;

				medium.SelectedSubcommand = null;
				medium.Subcommands.Clear();

				foreach (var availableDevice in e.AvailableDevices)
				{
					var programmingMedium = ProgrammingMediumDataToProgrammingMediaDevice(availableDevice);
					var command = this.CreateCommunicationMediumCommand(programmingMedium);
					if (command != null)
					{
						medium.Subcommands.Add(command);
					}
				}

				// Update selection according to preferences or default
				var currentMediumData = this.PreferenceManager.GetPreference<CommunicationMediumData>(this.selectedMediumPreferencePath);
				this.UpdateSelectedMedium(currentMediumData);

				this.NumberOfMediumsDetected = medium.Subcommands.Count;

				// Update preferences
				this.DataIsFromPreferences = true;
				// The available list and the selection are both written as baseline and
				// preference, so the event's data replaces the earlier state.
				this.InitialSettings[this.availableMediumsPreferencePath] = e.AvailableDevices;
				this.SetPreference(e.AvailableDevices, this.availableMediumsPreferencePath);

				this.InitialSettings[this.selectedMediumPreferencePath] = currentMediumData;
				this.SetPreference(currentMediumData, this.selectedMediumPreferencePath);

				if (checkedMediumData != null)
				{
					var selectedCommand = medium.Subcommands.OfType<SelectCommunicationMediumCommand>().FirstOrDefault(subCommand => subCommand.IsBasedOn(checkedMediumData));
					if (selectedCommand != null)
					{
						this.SetCurrentChoice(selectedCommand);
					}
				}

				this.RefreshCommands();
			}
		}

		private bool IsFirmwareRetryLockOn() {
			// ToList takes a snapshot, so the Any check does not run over the live collection.
			return this.PreferenceCommands["CommunicationMedium"]
				.Subcommands
				.OfType<SelectCommunicationMediumCommand>()
				.ToList()
				.Any(c => c.Status == FirmwareUpgradeStatus.CanRetry);
		}

		/// <summary>
		/// Invoked when the remote assistance is turned on or off. This list gets disabled
		/// content and grayed out when remote assistance is turned on.
		/// </summary>
		/// <param name="e">Event arguments containing the state of remote assistance.</param>
		private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e) {
			if (this.isCleaned) {
				return;
			}

			// The enabled and overlay states are always opposites, mirroring the remote assistance
			// state.
			this.IsEnabled = e.IsRemoteAssistanceOff;
			this.ShowOverlay = !e.IsRemoteAssistanceOff;
		}
		/// <summary>
		/// Creates a command representing a communication medium device.
		/// </summary>
		/// <param name="device">The communication medium device.</param>
		/// <returns>The command representing the device or null, if the device is not supported by this product.</returns>
		private SelectCommunicationMediumCommand CreateCommunicationMediumCommand(ProgrammingMediumDevice device) {
			// If the selected medium is a remote, showing only remote device 
			if (device == null || (this.telririaProgrammerManager.Value.IsRemote() && device.CommunicationMediumDescription.Medium != CommunicationMedium.GpIr)) {
				return null;
			}

			var command = new SelectCommunicationMediumCommand(this.provideFittingSession, this.communicationMediumDetectionManager,
				this.GetCommand("OpenHelp"), this.GetCommand("SaveSupportFile"),device, () => !this.DetectionInProgress && !this.HasAnyInstrumentConnected(), this.UpdatePreferenceAndRefreshCommands);

			// Runs after the command's own actions, so the checked state and SelectedSubcommand
			// are updated only once the device action has finished.
			command.RegisterAction(() => this.SetCurrentChoice(command), ExecutionOrder.Last);

			return command;
		}

		/// <summary>
		/// Updates the current choice of local communication device and refreshes the available commands accordingly.
		/// </summary>
		/// <param name="command">A command representing a local communication device.</param>
		private void SetCurrentChoice(SelectCommunicationMediumCommand command) {
			// A device with outdated firmware can never become the current choice. This matches
			// CanExecuteSelectCommunicationMedium, which also rejects outdated items.
			if (command.IsFirmwareOutdated) {
				return;
			}

			this.PreferenceCommands["CommunicationMedium"].SelectedSubcommand = command;

			foreach (var choice in this.PreferenceCommands["CommunicationMedium"].Subcommands) {
				choice.IsChecked = choice == command;
			}
		}

		/// <summary>
		/// Updates the selected Medium based on the selection made of the list and stores the selected Medium from the list
		/// of communication Medium.
		/// </summary>
		private void UpdatePreferenceAndRefreshCommands() {
			// Only the list of available devices is saved here. The selected medium is stored by
			// UpdateSelectedMedium.
			this.SaveCurrentSelectionOfCommunicationMediums();
			RefreshCommands();
		}

		private List<SelectCommunicationMediumCommand> SaveCurrentSelectionOfCommunicationMediums() {
			var medium = this.PreferenceCommands["CommunicationMedium"];
			var previousChoices = medium.Subcommands.OfType<SelectCommunicationMediumCommand>().ToList();
			var detectionResult = previousChoices.Select(selectionCommand => selectionCommand.Data).ToArray();

			this.SetPreference(detectionResult, this.availableMediumsPreferencePath);
			return previousChoices;
		}
		/// <summary>
		/// Cleanup after detection is complete or aborted.
		/// </summary>
		private void CleanUpAfterDetection() {
			this.DetectionInProgress = false;

			var previousChoices = this.SaveCurrentSelectionOfCommunicationMediums();

			// Possibility that the selection is updated, two checks to make sure that the selected one is saved if that is changed
			var selectedCommand = this.PreferenceCommands["CommunicationMedium"].SelectedSubcommand;
			var checkSelectedCommand = this.PreferenceCommands["CommunicationMedium"].Subcommands.SingleOrDefault(subCommand => subCommand.IsChecked);

			// SelectedSubcommand is resynchronised with the single checked item. SingleOrDefault
			// expects at most one checked item and gives null when none is checked.
			if (selectedCommand != checkSelectedCommand) {
				this.PreferenceCommands["CommunicationMedium"].SelectedSubcommand = checkSelectedCommand;
			}
			this.RefreshCommands();
			// The previous choices are refreshed individually because they are subcommands, not
			// members of Commands, so RefreshCommands does not reach them.
			previousChoices.ForEach(choice => {
				choice.Refresh();
			});
		}

		/// <summary>
		/// Sets the preference to the desired medium and updates the list to indicate which choice is the preferred.
		/// </summary>
		/// <param name="desiredMediumData">The desired medium to set as selected.</param>
		private void UpdateSelectedMedium(CommunicationMediumData desiredMediumData) {
			// Don't change the selection while remote assistance is on
			if (!this.remoteAssistanceStatus.Value.IsOff) {
				return;
			}

			// Then update the list
			CommunicationMediumData selectedMediumData = null;
			var medium = this.PreferenceCommands["CommunicationMedium"];
			// Outdated devices are skipped, so they are never marked preferred. If no usable item
			// matches desiredMediumData, including when it is null, the preference default is
			// stored instead of the requested value.
			foreach (var choice in medium.Subcommands.OfType<SelectCommunicationMediumCommand>().Where(cmd => !cmd.IsFirmwareOutdated)) {
				choice.IsPreferred = choice.IsBasedOn(desiredMediumData);
				if (choice.IsPreferred) {
					medium.SelectedSubcommand = choice;
					selectedMediumData = desiredMediumData;
				}
			}

			if (selectedMediumData == null) {
				selectedMediumData = this.PreferenceManager.GetPreferenceDefault<CommunicationMediumData>(this.selectedMediumPreferencePath);
			}

			// And store the preference
			this.SetPreference(selectedMediumData, this.selectedMediumPreferencePath);
		}

		/// <summary>
		/// Generates PreferenceCommandsRequerySuggestedEvent to re-evaluate the states of the table buttons.
		/// </summary>
		private void RefreshCommands() {
			foreach (var command in this.Commands) {
				command.Refresh();
			}

			// The event also asks the table buttons, which are outside Commands, to re-evaluate
			// their state.
			var preferenceCommandsRequerySuggestedEvent = new PreferenceCommandsRequerySuggestedEvent();
			this.PublishEvent(preferenceCommandsRequerySuggestedEvent);
		}

		/// <summary>
		/// Converts CommunicationMediumData to ProgrammingMediaDevice.
		/// </summary>
		/// <param name="mediumData">CommunicationMediumData instance for conversion.</param>
		/// <returns>Instance of ProgrammingMediaDevice.</returns>
		private static ProgrammingMediumDevice ProgrammingMediumDataToProgrammingMediaDevice(CommunicationMediumData mediumData) {
			// new Version requires at least major.minor. A value with a single component such as
			// "3" cannot be parsed.
			Version detectedFirmwareVersion = new Version(GetFirmwareVersionOrDefault(mediumData.FirmwareVersion));
			Version targetFirmwareVersion = new Version(GetFirmwareVersionOrDefault(mediumData.TargetFirmwareVersion));

			// Version compares each component numerically. For example "1.2" against "1.10" gives
			// 2 < 10, so an upgrade is needed. An empty detected version becomes "0.0" and counts
			// as older than any non-empty target.
			bool firmwareUpgradeNeeded = detectedFirmwareVersion.CompareTo(targetFirmwareVersion) < 0;

			return new ProgrammingMediumDevice() {
				MediumName = mediumData.Medium.ToString(),
				AvailabilityStatus = true,
				SerialNumber = mediumData.SerialNumber,
				FirmwareVersion = mediumData.FirmwareVersion,
				HardwareVersion = mediumData.HardwareVersion,
				DLLVersion = mediumData.DllVersion,
				CommunicationMediumDescription = new CommunicationMediumDescription {
					Medium = mediumData.Medium,
					SupportsWirelessConnection = mediumData.SupportsWirelessConnection,
					SupportsWiredConnection = mediumData.SupportsWiredConnection,
				},
				AvailableFirmwareVersion = mediumData.TargetFirmwareVersion,
				FirmwareOutdated = mediumData.IsFirmwareOutdated,
				FirmwareUpgradeNeeded = firmwareUpgradeNeeded,
				IsHighSpeed = mediumData.IsHighSpeed,
			};
		}

		/// <summary>
		/// Gets a default firmware version if the argument is empty.
		/// <para>
		/// The default device report's version field if this field is not specified.
		/// </para>
		/// </summary>
		/// <param name="version">The version to be evaluated</param>
		/// <returns>The same or a default version.</returns>
		private static string GetFirmwareVersionOrDefault(string version) {
			// Both null and empty map to "0.0", so Version always gets a parseable two-part value
			// for missing fields.
			if (string.IsNullOrEmpty(version)) {
				return "0.0";
			}

			return version;
		}

		private bool HasAnyInstrumentConnected() {
			return knowConnectedSides.IsAnySideConnected();
		}
	}
}
