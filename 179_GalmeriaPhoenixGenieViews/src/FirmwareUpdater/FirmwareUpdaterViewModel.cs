/*
 * View model for the firmware updater screen. It keeps one FirmwareUpdateInfo per side, fills each
 * from the selected instrument and the connected sides, and then patches the entries as events
 * report connection, package, selection, preference or communication device changes. Initialize
 * must run before any handler, because the handlers index AvailableFirmwareUpdates and it is
 * created there. The command from AddCommands must also exist by then, since the per-side updates
 * call its Refresh. The bool properties are computed from the two entries on every read, so each
 * change to an entry is followed by RaisePropertyChanged or Refresh to re-announce them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support.CommunicationDevices;
using Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade;
using Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Preferences;

#pragma warning disable 680

namespace Galmeria.Phoenix.GenieViews.FirmwareUpdater
{
	[Export(typeof (FirmwareUpdaterViewModel), IsSingleton = false)]
    public class FirmwareUpdaterViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Built in AddCommands. It runs RunUpgrader and is enabled only while
        /// CanUpgradeCurrentSelection is true.
        /// </summary>
        public IUICommand FirmwareUpdateCommand { get; private set; }

        public override string HelpId
        {
            get { return "Help.6A_FirmwareUpdater"; }
        }
        
        /// <summary>
        /// Holds the text assembled by SetFirmwareUpdateDurationText, which runs again on each
        /// device, preference, selection, language or connection change.
        /// </summary>
        public string FirmwareUpdateDurationText
        {
            get
            {
                return GetBackingValue<string>();
            }
            set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Holds two entries, Left and Right. They can be indexed by StrictSide and enumerated as a
        /// pair by the LINQ calls below.
        /// </summary>
        public ObservableSideable<FirmwareUpdateInfo> AvailableFirmwareUpdates
        {
            get { return GetBackingValue<ObservableSideable<FirmwareUpdateInfo>>(); }
            set { SetBackingValue(value); }
        }
	    
        /// <summary>
        /// Set by CheckReleaseNotesEquality. Because string.Equals returns false when exactly one
        /// argument is null, null notes and empty notes do not count as equal.
        /// </summary>
        public bool AreReleaseNotesEqual
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// IsUpToDate == false means a package is known to exist; null (not yet known) does not
        /// count. Example: both sides are connected, left is false and right is true, so exactly
        /// one needs an update and the result requires CanUpdateOnlyOneSide. If the right side is
        /// disconnected, that restriction does not apply. When both tests pass, the final answer
        /// comes from the "RemoteAssistanceDisabled" condition.
        /// </summary>
        public bool CanUpgradeCurrentSelection
        {
            get
            {
                if (AvailableFirmwareUpdates.Any(x => x.IsUpToDate == false)
                    && (IsUpdateAvailableForOnlyOneConnectedInstrument() == false
                        || hattoriIntegration.Value.CanUpdateOnlyOneSide()))
                {
                    return EvaluateCondition("RemoteAssistanceDisabled");
                }
                return false;
            }
        }

        public bool AtLeastOneIsConnected
        {
            get
            {
                return AvailableFirmwareUpdates.Any(x => x.IsConnected);
            }
        }

        /// <summary>
        /// True while a connected side has no answer yet about packages, that is, while IsUpToDate
        /// is still null.
        /// </summary>
        public bool IsWaitingForUpdatePackages
        {
            get
            {
                return AvailableFirmwareUpdates.Any(x => (x.IsConnected && !x.IsUpToDate.HasValue));
            }
        }

        /// <summary>
        /// Checked in both directions, so either side can be the one that needs the update while
        /// the other is selected but not connected.
        /// </summary>
        public bool ShouldWarnAboutUpdateForNotConnectedInstrument
        {
            get
            {
                return (IsOneHiWithUpdateAndAnotherIsDisconnected(AvailableFirmwareUpdates.Left,
                            AvailableFirmwareUpdates.Right)
                        || IsOneHiWithUpdateAndAnotherIsDisconnected(AvailableFirmwareUpdates.Right,
                            AvailableFirmwareUpdates.Left));
            }
        }

        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IKnowConnectedSides> knowConnectedSides;
        private readonly Lazy<IFirmwareUpgradeInformationProvider> firmwareUpgradeInformationProvider;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IInstrumentHazardsWarningProcessor> instrumentHazardsWarningProcessor;
        private readonly Lazy<IFirmwareUpgradeSupport> firmwareUpgradeSupport;
        private readonly Lazy<IKnowLocalCommunicationDevices> communicationDevices;
        private readonly Lazy<IHattoriIntegration> hattoriIntegration;
        private readonly Lazy<INotificationService> notificationService;
        
        /// <summary>
        /// Static and created once, so every instance in the process sends the connect notification
        /// with the same token.
        /// </summary>
        private static readonly Guid ConnectInstrumentsToken = Guid.NewGuid();
        
		[ImportingConstructor]
		public FirmwareUpdaterViewModel(IViewModelSupport viewModelSupport, Lazy<IViewController> viewController,
			Lazy<IPhoenixStringResolver> phoenixStringResolver, 
			Lazy<ISelectionSupport> selectionSupport, Lazy<IEventAggregator> eventAggregator,
			Lazy<IKnowConnectedSides> knowConnectedSides,
			Lazy<IFirmwareUpgradeInformationProvider> firmwareUpgradeInformationProvider,
			Lazy<IFittingSupport> fittingSupport, Lazy<IInstrumentHazardsWarningProcessor> instrumentHazardsWarningProcessor,
            Lazy<IHattoriIntegration> hattoriIntegration,
            Lazy<INotificationService> notificationService,
            Lazy<IFirmwareUpgradeSupport> firmwareUpgradeSupport,
            Lazy<IKnowLocalCommunicationDevices> communicationDevices)
			: base(viewModelSupport)
		{
			this.viewController = viewController;
			this.stringResolver = phoenixStringResolver;
			this.selectionSupport = selectionSupport;
			this.eventAggregator = eventAggregator;
			this.knowConnectedSides = knowConnectedSides;
			this.firmwareUpgradeInformationProvider = firmwareUpgradeInformationProvider;
			this.fittingSupport = fittingSupport;
			this.instrumentHazardsWarningProcessor = instrumentHazardsWarningProcessor;
			this.hattoriIntegration = hattoriIntegration;
			this.notificationService = notificationService;
			this.firmwareUpgradeSupport = firmwareUpgradeSupport;
			this.communicationDevices = communicationDevices;
		}

        /// <summary>
        /// The order matters. The entries must exist before the per-side updates write to them.
        /// Release details are read after InitializeFirmwareUpdateInfo has created AvailableVersion
        /// for the connected sides. The duration text comes last.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            AvailableFirmwareUpdates = GetDefaultFirmwareUpdates();

            // Goes over each StrictSide value, so every side gets either initialized or marked
            // simulated.
            foreach (StrictSide side in Enum.GetValues(typeof (StrictSide)))
            {
                UpdateConnectedInstrumentsInfo(side);
            }
            UpdateReleasePackageDetails();
            SetFirmwareUpdateDurationText();
        }

        /// <summary>
        /// Each subscription here has a matching unsubscription in UnsubscribeFromEvents, and the
        /// two lists must stay in step.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            SubscribeToEvent<ConnectCompletedEvent>(OnConnectCompleted);
            SubscribeToEvent<FirmwareUpgradeAvailabilityChangedEvent>(OnFirmwareUpgradeAvailabilityChanged);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChangedEvent);
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChangedEvent);
            SubscribeToEvent<FirmwareUpgradePackageRemovedEvent>(OnFirmwareUpgradePackageRemovedEvent);
            SubscribeToEvent<RequestConnectNotificationAfterFirmwareUpgradeEvent>(OnRequestConnectNotificationAfterFirmwareUpgrade);
            SubscribeToEvent<SelectedCommunicationDeviceChangedEvent>(OnSelectedCommunicationDeviceChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<ConnectCompletedEvent>(OnConnectCompleted);
            UnsubscribeFromEvent<FirmwareUpgradeAvailabilityChangedEvent>(OnFirmwareUpgradeAvailabilityChanged);
            UnsubscribeFromEvent<SelectionChangedEvent>(OnSelectionChangedEvent);
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChangedEvent);
            UnsubscribeFromEvent<FirmwareUpgradePackageRemovedEvent>(OnFirmwareUpgradePackageRemovedEvent);
            UnsubscribeFromEvent<RequestConnectNotificationAfterFirmwareUpgradeEvent>(OnRequestConnectNotificationAfterFirmwareUpgrade);
            UnsubscribeFromEvent<SelectedCommunicationDeviceChangedEvent>(OnSelectedCommunicationDeviceChanged);
        }

        private void OnSelectedCommunicationDeviceChanged(SelectedCommunicationDeviceChangedEvent obj)
        {
            SetFirmwareUpdateDurationText();
        }

	    /// <summary>
	    /// For each selected side, this clears the release notes and asks the provider again, or
	    /// sets them to empty if the side is disconnected. The duration text is rebuilt because all
	    /// of its pieces come from the string resolver.
	    /// </summary>
	    protected override void OnLanguageChanged()
        {
            foreach (var info in AvailableFirmwareUpdates.Where(x => x.IsSelected))
            {
                CheckForUpgrade(info.Side);
            }
            SetFirmwareUpdateDurationText();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            FirmwareUpdateCommand = new UICommand(RunUpgrader, () => CanUpgradeCurrentSelection) { LabelKey = "String.FirmwareUpdater.Command.FirmwareUpdate.Label" };
        }

        /// <summary>
        /// Closing is never refused, and statesToEnter is not used.
        /// </summary>
        public override bool ConfirmClosing(string[] statesToEnter)
        {
            //just to show warning dialog after exit
            instrumentHazardsWarningProcessor.Value.ShowInstrumentHazardsWarningsIfNeeded();

            return true;
        }

        /// <summary>
        /// Newly connected and newly disconnected sides both re-run UpdateConnectedInstrumentsInfo.
        /// A newly connected side with no selected instrument makes it throw.
        /// </summary>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            e.NewlyConnectedSides().Concat(e.NewlyDisconnectedSides())
                .ForEach(UpdateConnectedInstrumentsInfo);
            SetFirmwareUpdateDurationText();
            RaisePropertyChanged("ShouldWarnAboutUpdateForNotConnectedInstrument");
        }

        /// <summary>
        /// Events from another fitting session are ignored. Only selected entries are touched, and
        /// those were built by InitializeFirmwareUpdateInfo, so their UIDataItem fields are not
        /// null.
        /// </summary>
        private void OnConnectCompleted(ConnectCompletedEvent e)
        {
            if (e.FittingSessionId != fittingSupport.Value.SessionId)
            {
                return;
            }
            var instrumentKey = selectionSupport.Value.Instruments;
            foreach (var info in AvailableFirmwareUpdates.Where(x => x.IsSelected))
            {
                // The null-conditional gives a null description when the side no longer has a
                // selected instrument.
                info.CurrentVersion.Description = instrumentKey[info.Side]?.SoftwareRevision;
                info.SerialNumber.Description = instrumentKey[info.Side]?.SerialNumber;
                info.IsSimulated = IsInstrumentSimulated(instrumentKey[info.Side]);
            }
        }

        /// <summary>
        /// Ignored unless the event belongs to this session and the side is both selected and
        /// connected.
        /// </summary>
        private void OnFirmwareUpgradeAvailabilityChanged(FirmwareUpgradeAvailabilityChangedEvent e)
        {
            if (e.FittingSessionId != fittingSupport.Value.SessionId 
                || AvailableFirmwareUpdates[e.Side].IsSelected == false
                || AvailableFirmwareUpdates[e.Side].IsConnected == false)
            {
                return;
            }
            string newReleaseNotes = string.Empty;
            string availableVersion = string.Empty;
            bool isUpToDate = false;

            // With a package, the notes and version are shown and the side stays marked as needing
            // an update. Without a package on a connected side, the side is marked up to date.
            if (e.PackageAvailable)
            {
                newReleaseNotes = e.ReleaseNotes;
                availableVersion = e.Version;
            }
            else if (knowConnectedSides.Value.ConnectedSides.Contains(e.Side))
            {
                isUpToDate = true;
            }

            // Runs before the assignment, so the new notes are compared with the other side's
            // current notes.
            CheckReleaseNotesEquality(newReleaseNotes, e.Side);
            AvailableFirmwareUpdates[e.Side].ReleaseNotes = newReleaseNotes;
            AvailableFirmwareUpdates[e.Side].AvailableVersion.Description = availableVersion;
            AvailableFirmwareUpdates[e.Side].IsUpToDate = isUpToDate;

            Refresh();
        }
        
        private void OnPreferenceChangedEvent(PreferenceChangedEvent obj)
        {
            SetFirmwareUpdateDurationText();
        }

        private void OnSelectionChangedEvent(SelectionChangedEvent obj)
        {
            SetFirmwareUpdateDurationText();
        }

        /// <summary>
        /// Clears the package data only on entries that have been initialized. Setting IsUpToDate
        /// back to null puts a connected side into the waiting state. The side is then rebuilt from
        /// the current selection.
        /// </summary>
        private void OnFirmwareUpgradePackageRemovedEvent(FirmwareUpgradePackageRemovedEvent e)
        {
            if (e.FittingSessionId != fittingSupport.Value.SessionId)
            {
                return;
            }
            if(AvailableFirmwareUpdates[e.Side].AvailableVersion != null)
            {
                AvailableFirmwareUpdates[e.Side].ReleaseNotes = string.Empty;
                AvailableFirmwareUpdates[e.Side].AvailableVersion.Description = string.Empty;
                AvailableFirmwareUpdates[e.Side].IsUpToDate = null;
            }
            UpdateConnectedInstrumentsInfo(e.Side);
            Refresh();
        }

        private void CheckReleaseNotesEquality(string value, StrictSide side)
        {
            // Flip gives the opposite side, so the comparison is always made against the other
            // instrument's notes.
            AreReleaseNotesEqual = string.Equals(value, AvailableFirmwareUpdates[side.Flip()].ReleaseNotes, StringComparison.InvariantCulture);
	    }

        /// <summary>
        /// A null instrument leaves the entry as it is. Otherwise every UIDataItem is replaced by a
        /// new one, so any earlier available version is dropped. IsUpToDate is reset to null and
        /// the entry is marked selected. For example, Left gives the graphic key
        /// "InstrumentImageLeftView".
        /// </summary>
        private void InitializeFirmwareUpdateInfo(FirmwareUpdateInfo updateInfo, InstrumentKey instrument, StrictSide[] connectedSides)
        {
            if (instrument == null)
            {
                return;
            }
            updateInfo.InstrumentHeader = new UIDataItem(eventAggregator);
            // The header label comes from a delegate. It includes the family name only when
            // InstrumentFeatures.ShowFamilyName allows it; the family name passed is null when the
            // instrument has no family.
            updateInfo.InstrumentHeader.SetResourceLabelDelegate(() => new InstrumentNameHelper(stringResolver).GetLocalizedInstrumentNameHeader(instrument, withFamily: InstrumentFeatures.ShowFamilyName(instrument.Family?.Name)));
            updateInfo.IsSimulated = IsInstrumentSimulated(instrument);
            updateInfo.GraphicKey = $"InstrumentImage{updateInfo.Side}View";
            updateInfo.IsConnected = connectedSides.Contains(updateInfo.Side);
            updateInfo.IsSelected = true;
            updateInfo.IsUpToDate = null;
            updateInfo.SerialNumber = new UIDataItem(eventAggregator)
            {
                LabelKey = "String.FirmwareUpdater.SerialNumber",
                Description = instrument.SerialNumber
            };
            updateInfo.CurrentVersion = new UIDataItem(eventAggregator)
            {
                LabelKey = "String.FirmwareUpdater.CurrentVersion",
                Description = instrument.SoftwareRevision
            };
            updateInfo.AvailableVersion = new UIDataItem(eventAggregator)
            {
                LabelKey = "String.FirmwareUpdater.AvailableVersion"
            };
        }

        /// <summary>
        /// Builds the duration text, a device suggestion, and, in online update mode, a request for
        /// a stable internet connection.
        /// </summary>
        private void SetFirmwareUpdateDurationText()
        {
            var selectedInstruments = selectionSupport.Value.Instruments;
            var allWirelessUpgrade = selectedInstruments.All(i => i.SupportsWirelessUpgrade);
            var allInstrumentsWirelessRF = selectedInstruments.All(InstrumentFeatures.HasWirelessRF);
            var updateModeIsOnline = firmwareUpgradeSupport.Value.GetUpdateMode() == UpdateMode.Online;
            // NoahLink Wireless counts as available only when the feature toggle is on and a local
            // device uses that medium.
            var noahLinkWirelessSelected = IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.RFPDD1757) 
                                           && communicationDevices.Value.LocalCommunicationDevices.Any(x => x.Medium == CommunicationMedium.NoahLinkWireless);
            var estimatedTime = firmwareUpgradeSupport.Value.GetEstimatedUpgradeTime();
            // Only the hours and minutes components are combined, so whole days in the TimeSpan
            // are not counted. For example, 1:05:00 gives 65 minutes and uses the minutes-only
            // format; 0:12:30 gives 12 and 30 and uses the minutes-and-seconds format.
            int totalMinutes = estimatedTime.Hours * 60 + estimatedTime.Minutes;

            var updateDurationText = (estimatedTime.Seconds == 0)
                ? string.Format(CultureInfo.CurrentCulture,
                    stringResolver.Value.GetString("String.FirmwareUpdater.FirmwareUpdateDuration.Format(Min)"),
                    totalMinutes)
                : string.Format(CultureInfo.CurrentCulture,
                    stringResolver.Value.GetString("String.FirmwareUpdater.FirmwareUpdateDuration.Format(Min.Sec)"),
                    totalMinutes,
                    estimatedTime.Seconds);

            // The NoahLink Wireless suggestions apply only when every selected instrument has
            // wireless RF and supports wireless upgrade. The recommend or use text depends on
            // noahLinkWirelessSelected. Any other case falls through to the last string, which
            // belongs to the outer condition.
            string deviceSuggestion = allInstrumentsWirelessRF && allWirelessUpgrade 
                ? noahLinkWirelessSelected
                    ? stringResolver.Value.GetString("String.FirmwareUpdater.DeviceSuggestion.RecommendNoahlinkWireless")
                    : stringResolver.Value.GetString("String.FirmwareUpdater.DeviceSuggestion.UseNoahlinkWireless")
                    : stringResolver.Value.GetString("String.FirmwareUpdater.DeviceSuggestion.RecommendHiPro2");
                
            FirmwareUpdateDurationText = updateModeIsOnline 
                ? $"{updateDurationText} {deviceSuggestion} {stringResolver.Value.GetString("String.FirmwareUpdater.EnsureStableInternetConnection")}"
                : updateDurationText + " " + deviceSuggestion;
        }

        /// <summary>
        /// Only switches to the upgrade view; the upgrade itself is not started here.
        /// </summary>
        private void RunUpgrader()
        {
            viewController.Value.ActivateView("FirmwareUpgradeView");
        }

        /// <summary>
        /// With no instrument selected on the side, a connected side throws
        /// InvalidOperationException. A disconnected side is only flagged as simulated, and no
        /// property change is raised.
        /// </summary>
        private void UpdateConnectedInstrumentsInfo(StrictSide side)
        {
            var instruments = selectionSupport.Value.Instruments;
            if (instruments[side] == null)
            {
                if (knowConnectedSides.Value.ConnectedSides.Contains(side))
                {
                    throw new InvalidOperationException(
                        $"Instrument on side {side} is connected but not selected.");
                }

                AvailableFirmwareUpdates[side].IsSimulated = true;
                return;
            }
            InitializeFirmwareUpdateInfo(AvailableFirmwareUpdates[side], instruments[side], knowConnectedSides.Value.ConnectedSides);

            RaisePropertyChanged("AtLeastOneIsConnected");
            RaisePropertyChanged("CanUpgradeCurrentSelection");
            RaisePropertyChanged("IsWaitingForUpdatePackages");
            FirmwareUpdateCommand.Refresh();
        }

	    /// <summary>
	    /// Both entries start uninitialized, with null UIDataItem fields, until
	    /// UpdateConnectedInstrumentsInfo fills them.
	    /// </summary>
	    private ObservableSideable<FirmwareUpdateInfo> GetDefaultFirmwareUpdates()
        {
            return new ObservableSideable<FirmwareUpdateInfo>()
            {
                Left = new FirmwareUpdateInfo(StrictSide.Left, eventAggregator),
                Right = new FirmwareUpdateInfo(StrictSide.Right, eventAggregator),
            };
        }
		
		/// <summary>
		/// A connected side gets null notes while a new check is requested from the provider. A
		/// disconnected side gets empty notes and no request.
		/// </summary>
		private void CheckForUpgrade(StrictSide side)
        {
            if (AvailableFirmwareUpdates[side].IsConnected)
            {
                AvailableFirmwareUpdates[side].ReleaseNotes = null;
                firmwareUpgradeInformationProvider.Value.CheckForHIFirmwareUpgrade(fittingSupport.Value.SessionId, side);
            }
            else
            {
                AvailableFirmwareUpdates[side].ReleaseNotes = string.Empty;
            }
        }
        
        /// <summary>
        /// Resets the package data of initialized entries. It then asks the provider directly for
        /// each connected side, so IsUpToDate becomes true exactly when no package is available.
        /// </summary>
        private void UpdateReleasePackageDetails()
        {
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                if (AvailableFirmwareUpdates[side].AvailableVersion != null)
                {
                    AvailableFirmwareUpdates[side].ReleaseNotes = string.Empty;
                    AvailableFirmwareUpdates[side].AvailableVersion.Description = string.Empty;
                    AvailableFirmwareUpdates[side].IsUpToDate = null;
                }

                if (knowConnectedSides.Value.ConnectedSides.Contains(side))
                {
                    var currentPackageDetails = firmwareUpgradeInformationProvider.Value.GetReleasePackageDetails(fittingSupport.Value.SessionId, side);
                    AvailableFirmwareUpdates[side].IsUpToDate = !currentPackageDetails.PackageAvailable;
                    if (currentPackageDetails.PackageAvailable)
                    {
                        AvailableFirmwareUpdates[side].ReleaseNotes = currentPackageDetails.ReleaseNotes;
                        AvailableFirmwareUpdates[side].AvailableVersion.Description = currentPackageDetails.Version;
                    }
                }
            }
            // Compared from the left side's view. For example, if left has notes "A" and right is
            // up to date with empty notes, AreReleaseNotesEqual becomes false.
            CheckReleaseNotesEquality(AvailableFirmwareUpdates[StrictSide.Left].ReleaseNotes, StrictSide.Left);
            Refresh();
        }

	    /// <summary>
	    /// Re-announces the computed properties and the command state after the entries change.
	    /// </summary>
	    private void Refresh()
	    {
	        FirmwareUpdateCommand.Refresh();
            RaisePropertyChanged("CanUpgradeCurrentSelection");
            RaisePropertyChanged("IsWaitingForUpdatePackages");
            RaisePropertyChanged("ShouldWarnAboutUpdateForNotConnectedInstrument");
        }
        
        /// <summary>
        /// True only when both entries are connected and exactly one of them is known to need an
        /// update; entries with a null IsUpToDate do not count.
        /// </summary>
        private bool IsUpdateAvailableForOnlyOneConnectedInstrument()
        {
            return AvailableFirmwareUpdates.All(x => x.IsConnected)
                && AvailableFirmwareUpdates.Count(x => x.IsUpToDate == false) == 1;
        }
        
        private bool IsOneHiWithUpdateAndAnotherIsDisconnected(FirmwareUpdateInfo oneSideInfo, FirmwareUpdateInfo anotherSideInfo)
        {
            return oneSideInfo.IsUpToDate == false
                   && anotherSideInfo.IsSelected && !anotherSideInfo.IsConnected;
        }
        
        /// <summary>
        /// A null instrument, or one with both serial number and software revision empty, counts as
        /// simulated. For example, an empty serial number with revision "1.2" is not simulated.
        /// </summary>
        private bool IsInstrumentSimulated(InstrumentKey instrument)
        {
               return String.IsNullOrEmpty(instrument?.SerialNumber) ? String.IsNullOrEmpty(instrument?.SoftwareRevision) : false;
        }

        /// <summary>
        /// Posts an information notification with a single "Connect" action that tries to run the
        /// MenuAndToolBar.Connect command, reusing the shared static token.
        /// </summary>
        private void OnRequestConnectNotificationAfterFirmwareUpgrade(RequestConnectNotificationAfterFirmwareUpgradeEvent _)
        {
            notificationService.Value.RequestNotification(new Dictionary<string, Action>
            {
                { "Connect", () => TryExecuteCommand("MenuAndToolBar.Connect") }
            }, "String.FirmwareUpdater.Notification.ConnectInstruments.Message", Severity.Information,
                ConnectInstrumentsToken);
        }
    }
}
