/*
 * Builds a left/right summary of the fitted hearing instruments for a save-and-exit screen. It
 * covers serial number, firmware, smart speaker module, programs, local controls, BLE, tinnitus
 * and feedback risk. Initialize resolves trimmer paths once, then Update rebuilds everything: it
 * reads the instrument selection, program configuration and trimmers, creates empty UIDataItem
 * skeletons per side keyed by Id, and then fills them by looking those Ids up again. Per-side
 * local control states are gathered first and then reconciled across both sides. Event handlers
 * rerun Update, the device label or the pediatric overview, and the skeletons must exist before
 * any fill step runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.GenieViews.Accessories;
using Galmeria.Phoenix.GenieViews.Pediatric;

namespace Galmeria.Phoenix.GenieViews.SaveAndExit
{
	public abstract class SaveAndExitViewModelBase : PhoenixViewModelBase, ILoggable
	{
		/// <summary>
		/// These Ids tag rows when the skeleton is built and are used to find them again with
		/// SingleOrDefault, which throws if two rows in one group share an Id, so each Id must stay
		/// unique within its group.
		/// </summary>
		private const string SerialNumber			= "SerialNumber";
		private const string FirmwareVersion		= "FirmwareVersion";
		private const string SmartSpeakerSerialNumber = "SmartSpeakerSerialNumber";
		private const string SmartSpeakerWireLength	= "SmartSpeakerWireLength";
		/// <summary>
		/// Program rows get the Ids Program0 to Program3, and UpdatePrograms finds them again with
		/// a Contains check on this prefix, so no other row in the programs group may contain it.
		/// </summary>
		private const string Program				= "Program";
		/// <summary>
		/// Exactly four program rows are created per side whatever the configuration holds;
		/// UpdatePrograms leaves rows beyond the configured program count with no description.
		/// </summary>
		private const int MaxSlotCount				= 4;
		/// <summary>
		/// Protected so derived classes overriding the feature hooks can address the same rows.
		/// </summary>
		protected const string AutoPhone 			= "AutoPhone";
		protected const string BatteryLife			= "BatteryLife";
		protected const string ProgramChange		= "ProgramChange";
		protected const string VolumeControl		= "VolumeControl";
		protected const string CallControl			= "CallControl";
		protected const string BLESupport			= "BLESupport";
		private const string TinnitusSoundSupport	= "TinnitusSoundSupport";
		private const string TinnitusVolumeControl	= "TinnitusVolumeControl";
		private const string FeedbackRisk			= "FeedbackRisk";

		/// <summary>
		/// Services are wrapped in Lazy and only resolved on the first .Value access, which for
		/// most of them happens in Initialize or Update rather than in the constructor.
		/// </summary>
		private readonly Lazy<IInstrumentSelectionManager>	instrumentSelectionManager;
		private readonly Lazy<IProgramManager>				programManager;
		private readonly Lazy<ITrimmerManager>				trimmerManager;
		private readonly Lazy<IConnectivityDeviceManager>	deviceManager;
		private readonly Lazy<IClinicalDataManager>			clinicalDataManager;
		private readonly Lazy<IFeedbackIndicatorManager>	feedbackIndicatorManager;
		protected readonly Lazy<IFittingSupport>			FittingSupport;
		private readonly Lazy<ITinnitusSupport>				tinnitusSupport;
		private readonly Lazy<ISelectionSupport>			selectionSupport;
		private readonly Lazy<IProgramChangeInfoSupport>	programChangeInfoSupport;
		private readonly Lazy<IPhoenixStringResolver>		stringResolver;
		private readonly Lazy<IProgramInfoProvider>			programInfoProvider;

		/// <summary>
		/// Refreshed by every Update from the program manager; UpdatePrograms reads it per side, so
		/// it must be set before that call.
		/// </summary>
		private Sideable<InstrumentPrograms>		programsConfiguration;
		/// <summary>
		/// Each *Paths array is filled once in Initialize and reused on every Update to fetch fresh
		/// trimmer values into the paired field.
		/// </summary>
		private string[]							autoPhoneProgramTrimmerPaths;
		private IEnumerable<Trimmer>				autoPhoneProgramTrimmers;
		private string[]							programChangeTrimmerPaths;
		private IEnumerable<Trimmer>				programChangeTrimmers;
		private string[]							binauralProgramChangeTrimmerPaths;
		/// <summary>
		/// Binaural trimmers keep only the first result of their query, or null when the query
		/// returns nothing.
		/// </summary>
		private Trimmer								binauralProgramChangeTrimmer;
		private string[]							volumeControlTrimmerPaths;
		private IEnumerable<Trimmer>				volumeControlTrimmers;
		private string[]							binauralVolumeControlTrimmerPaths;
		private Trimmer								binauralVolumeControlTrimmer;
		private string[]							binauralBroadbandTrimmerPaths;
		private Trimmer								binauralBroadbandTrimmer;
		private string[]							tinnitusVolumeControlTrimmerPaths;
		private IEnumerable<Trimmer>				tinnitusVolumeControlTrimmers;
		private string[]							callControlTrimmerPaths;
		private IEnumerable<Trimmer>				callControlTrimmers;

		/// <summary>
		/// Replaced by an empty Sideable on every Update, filled per side by UpdateFeatures, then
		/// read by UpdateBinauralFeatures to reconcile the two sides.
		/// </summary>
		protected Sideable<LocalControl>			LocalProgramChange;
		protected Sideable<LocalControl>			LocalVolumeControl;

		/// <summary>
		/// OnPreferenceChanged compares incoming preference paths against this one and ignores
		/// every other preference change.
		/// </summary>
		private readonly PreferencePath pediatricModeAllowedPath = new PreferencePath
		{
			Category = "PediatricFittingMode",
			Context = "Standard",
			Element = "IsPediatricFittingModeAllowed"
		};

		/// <summary>
		/// Called for Right and then Left by InitializeInstrumentNames on every Update, for both
		/// sides even if only one is connected.
		/// </summary>
		protected abstract void InitializeInstrumentName(StrictSide side);

		/// <summary>
		/// Replaced by InitializeInstruments at the start of each Update; its Sides drive every
		/// per-side loop, and most Update* steps index it without a null check.
		/// </summary>
		public ObservableSideable<InstrumentKey> Instruments
		{
			get { return GetBackingValue<ObservableSideable<InstrumentKey>>(nameof(Instruments)); }
			set { SetBackingValue(value, nameof(Instruments)); }
		}

		/// <summary>
		/// InitializeInstrumentInfo assigns a whole new instance on every Update instead of editing
		/// the old one.
		/// </summary>
		public ObservableSideable<InstrumentSummaryInfo> InstrumentSummaryInfoData
		{
			get { return GetBackingValue<ObservableSideable<InstrumentSummaryInfo>>(nameof(InstrumentSummaryInfoData)); }
			set { SetBackingValue(value, nameof(InstrumentSummaryInfoData)); }
		}

		/// <summary>
		/// The pediatric, accessories and password sub-models are created once by factories in the
		/// constructor and are refreshed by this class's own lifecycle calls.
		/// </summary>
		public PasswordProtectionData PasswordProtection { get; }

		public AccessoriesOverview Accessories { get; }

		public PediatricOverview Pediatrics { get; }

		public IUICommand SaveProgramAndExitCommand { get; private set; }

		public UIDataItem InstrumentName { get; }

		public Sideable<bool> ShowFamilyName { get; set; }

		public Sideable<bool> ShowFittingLevel { get; set; }

		public ILogging Logging { get; }

		/// <summary>
		/// Only stores dependencies and builds sub-models through their factories; no trimmer or
		/// session data is read until Initialize.
		/// </summary>
		protected SaveAndExitViewModelBase(
			Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
			Lazy<IProgramManager> programManager,
			Lazy<ITrimmerManager> trimmerManager,
			Lazy<IConnectivityDeviceManager> deviceManager,
			Lazy<IClinicalDataManager> clinicalDataManager,
			Lazy<IFeedbackIndicatorManager> feedbackIndicatorManager,
			Lazy<ITinnitusSupport> tinnitusSupport,
			IViewModelSupport viewModelSupport,
			Lazy<ISelectionSupport> selectionSupport,
			Lazy<IFittingSupport> fittingSupport,
			Lazy<IProgramChangeInfoSupport> programChangeInfoSupport,
			Lazy<IProgramInfoProvider> programInfoProvider,
			AccessoriesOverview.Factory accessoriesOverviewFactory,
			PediatricOverview.Factory pediatricOverviewFactory,
			PasswordProtectionData.Factory passwordProtectionDataFactory,
			ILogging logging = null) : base(viewModelSupport)
		{
			this.feedbackIndicatorManager = feedbackIndicatorManager;
			this.instrumentSelectionManager = instrumentSelectionManager;
			this.programManager = programManager;
			this.trimmerManager = trimmerManager;
			this.deviceManager = deviceManager;
			this.clinicalDataManager = clinicalDataManager;
			this.tinnitusSupport = tinnitusSupport;
			this.selectionSupport = selectionSupport;
			FittingSupport = fittingSupport;
			this.programChangeInfoSupport = programChangeInfoSupport;
			// The string resolver comes from viewModelSupport rather than from its own constructor
			// parameter.
			this.stringResolver = viewModelSupport.StringResolver;
			this.programInfoProvider = programInfoProvider;
			Logging = logging;

			// Placeholders keep the property non-null for both sides until the first Update
			// replaces it.
			InstrumentSummaryInfoData	= new ObservableSideable<InstrumentSummaryInfo>
			{
				Left  = new InstrumentSummaryInfo(),
				Right = new InstrumentSummaryInfo()
			};
			PasswordProtection			= passwordProtectionDataFactory();
			Accessories					= accessoriesOverviewFactory("AccessoriesView");
			Pediatrics					= pediatricOverviewFactory();
			InstrumentName				= new UIDataItem();
			// Both flags default to true for each side; ShowFittingLevel decides in
			// InitializeInstrument whether the fitting level is shown as the description.
			ShowFamilyName				= new Sideable<bool> { Left = true, Right = true };
			ShowFittingLevel			= new Sideable<bool> { Left = true, Right = true };
		}

		/// <summary>
		/// Builds right-instrument or binaural trimmer path templates and asks the trimmer manager
		/// once for the matching paths in this session. Update later passes these arrays to
		/// GetTrimmers, so they must be set before the Update call at the end. PasswordProtection
		/// and Accessories are also initialized first, because Update calls
		/// PasswordProtection.Update.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			string autoPhoneProgramTrimmerPath = TrimmerPath.Create(SystemPart.RightInstrument, unit: "AuxDetection",
				name: "AutoPhoneProgram");
			autoPhoneProgramTrimmerPaths = trimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, autoPhoneProgramTrimmerPath);

			string programChangeTrimmerPath = TrimmerPath.Create(SystemPart.RightInstrument, unit: "LocalControl",
				name: "ProgramChangeOnOff");
			programChangeTrimmerPaths = trimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, programChangeTrimmerPath);

			// Binaural trimmers are built with CreateBinaural and SystemPart.Undefined instead of
			// a side, and Update keeps only the first trimmer found for each.
			string binauralProgramChangeTrimmerPath = TrimmerPath.CreateBinaural(SystemPart.Undefined, "Binaural",
				"BinauralProgramChangeOnOff");
			binauralProgramChangeTrimmerPaths = trimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, binauralProgramChangeTrimmerPath);

			string volumeControlTrimmerPath = TrimmerPath.Create(SystemPart.RightInstrument, unit: "LocalControl",
				name: "VolumeControlOnOff");
			volumeControlTrimmerPaths = trimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, volumeControlTrimmerPath);

			string binauralVolumeControlTrimmerPath = TrimmerPath.CreateBinaural(SystemPart.Undefined, "Binaural",
				"BinauralVolumeControlOnOff");
			binauralVolumeControlTrimmerPaths = trimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, binauralVolumeControlTrimmerPath);

			string binauralBroadbandTrimmerPath = TrimmerPath.CreateBinaural(SystemPart.Undefined, "Binaural",
				"BinauralBroadbandOnOff");
			binauralBroadbandTrimmerPaths = trimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, binauralBroadbandTrimmerPath);

			string tinnitusVolumeControlTrimmerPath = TrimmerPath.Create(SystemPart.RightInstrument, unit: "LocalControl",
				name: "TinnitusVolumeControlOnOff");
			tinnitusVolumeControlTrimmerPaths = trimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, tinnitusVolumeControlTrimmerPath);

			string callControlTrimmerPath = TrimmerPath.Create(SystemPart.RightInstrument, unit: "LocalControl",
				name: "CallControlOnOff");
			callControlTrimmerPaths = trimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, callControlTrimmerPath);

			PasswordProtection.Initialize();
			Accessories.Initialize();
			// Placed last because it depends on every path array above and on the initialized
			// sub-models.
			Update();
		}

		protected override void AddCommands()
		{
			base.AddCommands();

			// Wraps the shared end-session menu command and gives it this screen's own label key.
			this.SaveProgramAndExitCommand = new UICommand(GetCommand("MenuAndToolBar.EndSession"))
			{
				LabelKey = "String.SaveAndExit.Command.EndSession.Label"
			};
		}

		protected override void SubscribeToEvents()
		{
			// Each subscription here has a matching unsubscription below; adding a handler to one
			// list without the other would leave it attached after closing.
			base.SubscribeToEvents();

			SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
			SubscribeToEvent<DeviceLabelChangedEvent>(OnDeviceLabelChanged);
			SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
			SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
		}

		protected override void UnsubscribeFromEvents()
		{
			base.UnsubscribeFromEvents();

			UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
			UnsubscribeFromEvent<DeviceLabelChangedEvent>(OnDeviceLabelChanged);
			UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
			UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
		}

		/// <summary>
		/// The performance sensor times the whole handler, and its using block disposes it even if
		/// Update throws.
		/// </summary>
		protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
		{
			using (this.Log().CreatePerformanceSensor(nameof(EventHandler), nameof(InstrumentSettingsRequerySuggestedEvent) + "+" + nameof(SaveAndExitViewModelBase)))
			{
				base.OnInstrumentSettingsRequerySuggested(eventData);

				// Requery events for other fitting sessions are ignored; a matching one rebuilds
				// the summary and refreshes accessories.
				if (eventData.FittingSessionId == FittingSupport.Value.SessionId)
				{
					Update();
					Accessories.Update();
				}
			}
		}

		/// <summary>
		/// Base cleanup runs first, then the two sub-models created in the constructor.
		/// </summary>
		public override void CleanupAfterClosing()
		{
			base.CleanupAfterClosing();

			PasswordProtection.CleanupAfterClosing();
			Accessories.CleanupAfterClosing();
		}

		/// <summary>
		/// Only battery life is rebuilt because it is the one row whose text is resolved and
		/// formatted into a literal Label; the other rows carry resource keys.
		/// </summary>
		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged();

			foreach (StrictSide side in Instruments.Sides)
				UpdateBatteryLife(side);
		}

		public override string HelpId => "Help.24_EndFitting_SaveExit";

		/// <summary>
		/// Copies the left and right keys of the selection snapshot for this session into a new
		/// ObservableSideable.
		/// </summary>
		protected virtual void InitializeInstruments()
		{
			var newInstrumentSelection = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.FittingSupport.Value.SessionId);

			Instruments = new ObservableSideable<InstrumentKey>
			{
				Left  = newInstrumentSelection.Left,
				Right = newInstrumentSelection.Right
			};
		}

		/// <summary>
		/// Fills placeholder 0 with the instrument's BatteryLifeTime in hours and placeholder 1
		/// with the resolved battery size, using the current culture. For example, with 120 hours
		/// and a format "{0} h ({1})" the result is "120 h (" followed by the size text and ")".
		/// </summary>
		protected virtual string GetBatteryLife(StrictSide side, string batterySizeString)
		{
			int batteryLifeTimeInHours = Instruments[side].BatteryLifeTime;
			string format = this.stringResolver.Value.GetString("String.SaveAndExit.InstrumentInfo.BatteryLife.Format(BatteryLifetime.BatterySize)");
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, format, batteryLifeTimeInHours, batterySizeString);
		}

		/// <summary>
		/// Names and demo-flex flags are set for both sides, but the group skeletons are only built
		/// for sides in Instruments.Sides; the Update* steps find no rows for any other side.
		/// </summary>
		private void InitializeInstrumentInfo()
		{
			InstrumentSummaryInfoData = new ObservableSideable<InstrumentSummaryInfo>
			{
				Left  = new InstrumentSummaryInfo(),
				Right = new InstrumentSummaryInfo()
			};

			InitializeInstrumentNames();
			InitializeInstrumentDemoFlexInfos();

			foreach (StrictSide side in Instruments.Sides)
			{
				InitializeInstrument(side);
				InitializeEssentialHIInfo(side);
				InitializePrograms(side);
				InitializeFeatures(side);
				InitializeTinnitusFeatures(side);
				InitializeFeedbackRisk(side);
			}
		}

		[LanguageChangeAware]
		private void InitializeInstrumentNames()
		{
			this.InitializeInstrumentName(StrictSide.Right);
			this.InitializeInstrumentName(StrictSide.Left);
		}

		private void InitializeInstrumentDemoFlexInfos()
		{
			this.InitializeInstrumentDemoFlexInfo(StrictSide.Right);
			this.InitializeInstrumentDemoFlexInfo(StrictSide.Left);
		}

		private void InitializeInstrumentDemoFlexInfo(StrictSide side)
		{
			var instrument									= Instruments[side];
			// A side without an instrument counts as not demo-flex.
			InstrumentSummaryInfoData[side].IsDemoFlexInstrument = instrument != null && instrument.IsDemoFlexInstrument;
		}

		// Set all properties not being affected by user changes
		private void InitializeInstrument(StrictSide side)
		{
			var instrument				= Instruments[side];
			var summaryInfo				= InstrumentSummaryInfoData[side];
			// The fitting level is shown only when ShowFittingLevel is true for the side and an
			// instrument exists; otherwise the description is null.
			summaryInfo.Description		= ShowFittingLevel.Value(side) ? (instrument == null ? null : Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.FittingLevel(instrument.InstrumentId)) : null;
			// The feature toggle picks between two image view keys, each with the side name
			// embedded.
			summaryInfo.GraphicKey		= IsFeatureEnabled(FeatureName.GenieMigrationRuleKit) ? $"HiSideIndicatorViewL{side}Stateless" : $"InstrumentImage{side}View";
		}

		/// <summary>
		/// Builds empty serial number and firmware rows, plus smart speaker serial and wire length
		/// rows only when the instrument has smart speaker module data. The matching Update methods
		/// return early when their row is missing.
		/// </summary>
		protected virtual void InitializeEssentialHIInfo(StrictSide side)
		{
			var essentialHearingInstrumentInfo = new HierarchicalUIData
			{
				Id = nameof(InstrumentSummaryInfo.EssentialHIInfo)
			};
			var serialNumber = new UIDataItem
			{
				Id					= SerialNumber,
				LabelKey			= "String.SaveAndExit.InstrumentInfo.SerialNumber",
				Description			= new UIDataItem()
			};
			essentialHearingInstrumentInfo.Items.Add(serialNumber);

			var firmwareVersion = new UIDataItem
			{
				Id					= FirmwareVersion,
				LabelKey			= "String.SaveAndExit.InstrumentInfo.FirmwareVersion",
				Description			= new UIDataItem()
			};
			essentialHearingInstrumentInfo.Items.Add(firmwareVersion);

			if (Instruments[side].SmartSpeakerModuleData != null)
			{
				var smartSpeakerSerialNumber = new UIDataItem
				{
					Id = SmartSpeakerSerialNumber,
					LabelKey = "String.SaveAndExit.InstrumentInfo.SmartSpeakerModule.SerialNumber",
					Description = new UIDataItem()
				};
				essentialHearingInstrumentInfo.Items.Add(smartSpeakerSerialNumber);

				var smartSpeakerWireLength = new UIDataItem
				{
					Id = SmartSpeakerWireLength,
					LabelKey = "String.SaveAndExit.InstrumentInfo.SmartSpeakerModule.WireLength",
					Description = new UIDataItem()
				};
				essentialHearingInstrumentInfo.Items.Add(smartSpeakerWireLength);
			}

			InstrumentSummaryInfoData[side].EssentialHIInfo = essentialHearingInstrumentInfo;
		}

		protected virtual void InitializePrograms(StrictSide side)
		{
			var programsGroup = new HierarchicalUIData
			{
				Id = nameof(InstrumentSummaryInfo.ProgramsGroup)
			};

			// The slot variable is declared inside the loop, so each label delegate captures its
			// own slot rather than the final loop value.
			for (int i = 0; i < MaxSlotCount; i++)
			{
				var slot = i.ToProgramSlot();

				var programItem = new UIDataItem
				{
					Id			= Program + i.ToString(),
					Description	= new UIDataItem()
				};
				// The label is given as a delegate instead of a fixed string, and it formats the
				// resolved slot name with the invariant culture.
				programItem.SetResourceLabelDelegate(() =>
				{
					string format = this.stringResolver.Value.GetString("String.Common.ActiveProgramName.Format(Number)");
					string programName = programInfoProvider.Value.GetProgramSlotDisplayString(slot);
					return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, programName);
				});

				programsGroup.Items.Add(programItem);
			}

			InstrumentSummaryInfoData[side].ProgramsGroup = programsGroup;
		}

		/// <summary>
		/// Builds six empty feature rows in fixed order; UpdateFeatures fills or clears their
		/// descriptions and label keys afterwards.
		/// </summary>
		protected virtual void InitializeFeatures(StrictSide side)
		{
			var featuresGroup = new HierarchicalUIData
			{
				Id = nameof(InstrumentSummaryInfo.FeaturesGroup)
			};

			featuresGroup.Items.Add(new UIDataItem { Id = AutoPhone,		LabelKey = "String.SaveAndExit.InstrumentInfo.AutoPhone",		Description = new UIDataItem()});
			featuresGroup.Items.Add(new UIDataItem { Id = BatteryLife,		LabelKey = "String.SaveAndExit.InstrumentInfo.BatteryLife",		Description = new UIDataItem()});
			featuresGroup.Items.Add(new UIDataItem { Id = ProgramChange,	LabelKey = "String.SaveAndExit.InstrumentInfo.ProgramChange",	Description = new UIDataItem()});
			featuresGroup.Items.Add(new UIDataItem { Id = VolumeControl,	LabelKey = "String.SaveAndExit.InstrumentInfo.VolumeControl",	Description = new UIDataItem()});
			featuresGroup.Items.Add(new UIDataItem { Id = CallControl,		LabelKey = "String.SaveAndExit.InstrumentInfo.CallControl",		Description = new UIDataItem()});
			featuresGroup.Items.Add(new UIDataItem { Id = BLESupport,		LabelKey = "String.SaveAndExit.InstrumentInfo.BLESupport",		Description = new UIDataItem()});

			InstrumentSummaryInfoData[side].FeaturesGroup = featuresGroup;
		}

		/// <summary>
		/// Starts empty; UpdateTinnitusFeatures adds the rows only when tinnitus is on.
		/// </summary>
		private void InitializeTinnitusFeatures(StrictSide side)
		{
			var tinnitusFeaturesGroup = new HierarchicalUIData
			{
				Id = nameof(InstrumentSummaryInfo.TinnitusFeaturesGroup)
			};

			InstrumentSummaryInfoData[side].TinnitusFeaturesGroup = tinnitusFeaturesGroup;
		}

		/// <summary>
		/// Starts empty; UpdateFeedbackRisk adds a row only when a persisted risk exists for the
		/// side.
		/// </summary>
		private void InitializeFeedbackRisk(StrictSide side)
		{
			var feedbackRiskGroup = new HierarchicalUIData
			{
				Id = nameof(InstrumentSummaryInfo.FeedbackRiskGroup)
			};

			InstrumentSummaryInfoData[side].FeedbackRiskGroup = feedbackRiskGroup;
		}

		/// <summary>
		/// The order matters: Instruments must be read before the skeleton is built, and
		/// programsConfiguration and the trimmers must be fetched before the per-side loop uses
		/// them. The two local control sideables must be new before UpdateFeatures assigns into
		/// them. UpdateBinauralFeatures runs after the loop because it compares the states of both
		/// sides.
		/// </summary>
		private void Update()
		{
			this.InitializeInstruments();

			this.InitializeInstrumentInfo();

			this.programsConfiguration				= this.programManager.Value.GetCurrentConfiguration(this.FittingSupport.Value.SessionId);

			this.autoPhoneProgramTrimmers			= this.trimmerManager.Value.GetTrimmers(this.FittingSupport.Value.SessionId, this.autoPhoneProgramTrimmerPaths);

			// Query these only once since they are related
			this.binauralProgramChangeTrimmer		= this.trimmerManager.Value.GetTrimmers(this.FittingSupport.Value.SessionId, this.binauralProgramChangeTrimmerPaths).FirstOrDefault();
			// The per-side program change trimmers are fetched fresh on each Update, like all
			// trimmer lists here.
			this.programChangeTrimmers				= this.trimmerManager.Value.GetTrimmers(this.FittingSupport.Value.SessionId, this.programChangeTrimmerPaths);

			this.volumeControlTrimmers				= this.trimmerManager.Value.GetTrimmers(this.FittingSupport.Value.SessionId, this.volumeControlTrimmerPaths);
			// Query these only once since they are related
			this.binauralVolumeControlTrimmer		= this.trimmerManager.Value.GetTrimmers(this.FittingSupport.Value.SessionId, this.binauralVolumeControlTrimmerPaths).FirstOrDefault();
			this.binauralBroadbandTrimmer			= this.trimmerManager.Value.GetTrimmers(this.FittingSupport.Value.SessionId, this.binauralBroadbandTrimmerPaths).FirstOrDefault();

			this.tinnitusVolumeControlTrimmers		= this.trimmerManager.Value.GetTrimmers(this.FittingSupport.Value.SessionId, this.tinnitusVolumeControlTrimmerPaths);
			this.callControlTrimmers				= this.trimmerManager.Value.GetTrimmers(this.FittingSupport.Value.SessionId, this.callControlTrimmerPaths);

			// Only sides visited by the loop below get a LocalControl, so a side that is no longer
			// in Instruments.Sides keeps no state from an earlier Update.
			this.LocalVolumeControl					= new Sideable<LocalControl>();
			this.LocalProgramChange					= new Sideable<LocalControl>();
			foreach (var side in Instruments.Sides)
			{
				this.UpdateSerialNumber(side);
				this.UpdateFirmwareVersion(side);
				this.UpdateSmartSpeakerSerialNumber(side);
				this.UpdateSmartSpeakerWireLength(side);
				this.UpdatePrograms(side);
				this.UpdateFeatures(side);
				this.UpdateTinnitusFeatures(side);
				this.UpdateFeedbackRisk(side);
				// Runs InitializeInstrument again for each side, recomputing the fitting-level
				// description and graphic key after the other updates.
				this.InitializeInstrument(side);
			}

			// Binaural reconciliation may overwrite the program change or volume control row of
			// one side set in the loop above.
			this.UpdateBinauralFeatures();
			this.PasswordProtection.Update();
			this.UpdateDeviceLabel();

			// Pediatric mode counts as on whenever the clinical data manager returns a pediatric
			// client for this session.
			bool isPedsModeOn = this.clinicalDataManager.Value.GetPediatricClient(this.FittingSupport.Value.SessionId) != null;
			Pediatrics.Initialize(isPedsModeOn);
		}

		/// <summary>
		/// Writes into the Description child of the serial number row. A displayable serial goes in
		/// as a literal Label, while a missing one sets a not-present resource key instead.
		/// </summary>
		private void UpdateSerialNumber(StrictSide side)
		{
			var serialNumberItem	= this.InstrumentSummaryInfoData[side].EssentialHIInfo?.Items.SingleOrDefault(item => item.Id == SerialNumber)?.Description as UIDataItem;
			if (serialNumberItem == null)
				return;

			string serialNumber		= selectionSupport.Value.SerialNumberForDisplay(Instruments[side].SerialNumber);
			if (!string.IsNullOrEmpty(serialNumber))
				serialNumberItem.Label		= serialNumber;
			else
				serialNumberItem.LabelKey	= "String.Common.SerialNumber.NotPresent";
		}

		private void UpdateFirmwareVersion(StrictSide side)
		{
			var  firmwareVersionItem	= this.InstrumentSummaryInfoData[side].EssentialHIInfo?.Items.SingleOrDefault(item => item.Id == FirmwareVersion)?.Description as UIDataItem;
			if (firmwareVersionItem == null)
				return;

			// SoftwareRevision is used as it is; a null or empty value gives the not-present key.
			string? firmwareVersion		= Instruments[side]?.SoftwareRevision;
			if (!string.IsNullOrEmpty(firmwareVersion))
				firmwareVersionItem.Label		= firmwareVersion;
			else
				firmwareVersionItem.LabelKey	= "String.Common.FirmwareVersion.NotPresent";
		}

		/// <summary>
		/// Its row exists only when smart speaker module data was present at skeleton time, so
		/// without a module this returns at the null check.
		/// </summary>
		private void UpdateSmartSpeakerSerialNumber(StrictSide side)
		{
			var smartSpeakerSerialNumberItem = this.InstrumentSummaryInfoData[side].EssentialHIInfo?.Items.SingleOrDefault(item => item.Id == SmartSpeakerSerialNumber)?.Description as UIDataItem;
			if (smartSpeakerSerialNumberItem == null)
				return;

			// When the module data is null, null is passed to SerialNumberForDisplay, and an empty
			// result falls back to the not-present key.
			string serialNumber = selectionSupport.Value.SerialNumberForDisplay(Instruments[side].SmartSpeakerModuleData?.SerialNumber);
			if (!string.IsNullOrEmpty(serialNumber))
				smartSpeakerSerialNumberItem.Label = serialNumber;
			else
				smartSpeakerSerialNumberItem.LabelKey = "String.Common.SmartSpeakerModule.SerialNumber.NotPresent";
		}

		private void UpdateSmartSpeakerWireLength(StrictSide side)
		{
			var smartSpeakerWireLengthItem = this.InstrumentSummaryInfoData[side].EssentialHIInfo?.Items.SingleOrDefault(item => item.Id == SmartSpeakerWireLength)?.Description as UIDataItem;
			if (smartSpeakerWireLengthItem == null)
				return;

			// The wire length is turned into text with ToFriendlyString; a null module gives null
			// and therefore the not-present key.
			string? wireLength = Instruments[side].SmartSpeakerModuleData?.WireLength.ToFriendlyString();
			if (!string.IsNullOrEmpty(wireLength))
				smartSpeakerWireLengthItem.Label = wireLength;
			else
				smartSpeakerWireLengthItem.LabelKey = "String.Common.SmartSpeakerModule.WireLength.NotPresent";
		}

		/// <summary>
		/// Row i is matched to configuration.Programs[i] in creation order, and each row's
		/// description is cleared before being set again. Slot 0 is shown whenever it is
		/// configured. Later slots are hidden when program change is off on this side, or when the
		/// program is a shadow and program change is off on the opposite side. Example: Left with
		/// program change on and Right off, slot 1 non-shadow is shown and slot 2 shadow is hidden;
		/// with Left off, only slot 0 shows.
		/// </summary>
		private void UpdatePrograms(StrictSide side)
		{
			var allPrograms = this.InstrumentSummaryInfoData[side].ProgramsGroup?.Items.Where(i => i.Id.Contains(Program)).ToList();
			if (allPrograms == null)
				return;

			// Program change state for both sides is read once; the current side and its flipped
			// side are both needed for the shadow rule.
			var programChange = programChangeInfoSupport.Value.ProgramChangeEnabledBinaurally();
			var progChangeState = programChange.Value(side);
			var complementingProgChangeState = programChange.Value(side.Flip());
			var configuration = this.programsConfiguration.Value(side);
			for (int i = 0; i < allPrograms.Count; i++)
			{
				var programItem = allPrograms[i];
				programItem.Description = null; //Reset if no programs are loaded

				if (i < configuration.Programs.Length)
				{
					var slotConfiguration = configuration.Programs[i];
					// Using variables within a lambda function closure, no questions asked,
					// https://stackoverflow.com/questions/5553894/does-c-sharp-guarantee-lambda-evaluation-order
					var programItemDesc = new UIDataItem();
					// The description text is produced by a delegate from the slot's program and
					// rationale values.
					programItemDesc.SetResourceLabelDelegate(() =>
						programInfoProvider.Value.GetProgramDisplayString(
							slotConfiguration.ProgramValue,
							slotConfiguration.RationaleValue,
							false));

					bool showProgram = true;
					// Shadow programs are only shown when there is existing program on the primary instrument,
					// or when binaural control is turned on.
					if (i > 0)
					{
						if (!progChangeState || (slotConfiguration.ProgramValue.IsShadow && !complementingProgChangeState))
							showProgram = false;
					}

					if (showProgram)
						programItem.Description = programItemDesc;
				}
			}
		}

		/// <summary>
		/// Fresh LocalControl objects must be assigned before UpdateProgramChange and
		/// UpdateVolumeControl, which read Value(side) and write State and Locked into them.
		/// </summary>
		private void UpdateFeatures(StrictSide side)
		{
			this.LocalProgramChange.Assign(side, new LocalControl());
			this.LocalVolumeControl.Assign(side, new LocalControl());
			UpdateCallControl(side);
			UpdateAutoPhone(side);
			UpdateBatteryLife(side);
			UpdateProgramChange(side);
			UpdateVolumeControl(side);
			UpdateBLESupport(side);
		}

		/// <summary>
		/// The description key is built by appending the trimmer's Value text to a fixed prefix, so
		/// each value the trimmer can take maps to its own resource key; with no trimmer for the
		/// side the description stays null.
		/// </summary>
		private void UpdateCallControl(StrictSide side)
		{
			var// Nullness checked with (a != null)
				item = this.InstrumentSummaryInfoData[side].FeaturesGroup?.Items.SingleOrDefault(item => item.Id == CallControl);
			if (item != null)
			{
				item.Description = null; //Reset

				var callControlTrimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(callControlTrimmers, side, "CallControlOnOff");
				if (callControlTrimmer != null)
					item.Description = new UIDataItem { LabelKey = "String.SaveAndExit.InstrumentInfo.CallControl." + callControlTrimmer.Value };
			}
		}

		/// <summary>
		/// Same pattern as call control, but the side trimmer is looked up through the aux
		/// detection helper.
		/// </summary>
		private void UpdateAutoPhone(StrictSide side)
		{
			var// Nullness checked with (a != null)
				item = this.InstrumentSummaryInfoData[side].FeaturesGroup?.Items.SingleOrDefault(item => item.Id == AutoPhone);
			if (item != null)
			{
				item.Description = null; //Reset

				var autoPhoneProgramTrimmer = AuxDetectionTrimmerHelper.TryGetSideTrimmer(this.autoPhoneProgramTrimmers, side, "AutoPhoneProgram");
				if (autoPhoneProgramTrimmer != null)
					item.Description = new UIDataItem { LabelKey = "String.SaveAndExit.InstrumentInfo.AutoPhone." + autoPhoneProgramTrimmer.Value };
			}
		}
		/// <summary>
		/// Both label key and description are reset first. A rechargeable instrument gets a
		/// size-only text, and its row label key is set only when the migration toggle is on;
		/// otherwise the label key stays null. A non-rechargeable instrument uses the hour-based
		/// text from GetBatteryLife. This method is also rerun on language change.
		/// </summary>
		private void UpdateBatteryLife(StrictSide side)
		{
			var// Nullness checked with (a != null)
				item = this.InstrumentSummaryInfoData[side].FeaturesGroup?.Items.SingleOrDefault(item => item.Id == BatteryLife);
			if (item != null)
			{
				//Reset
				item.LabelKey = null;
				item.Description = null;

				var batterySize = Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.BatterySize(Instruments[side].InstrumentId);
				// The battery size resource key is formed as "String." followed by the size
				// value's text.
				string batterySizeString = this.stringResolver.Value.GetString("String." + batterySize);

				string batteryLife;

				if (Instruments[side].IsRechargeable())
				{
					if (IsFeatureEnabled(FeatureName.GenieMigrationRuleKit))
					{
						item.LabelKey = "String.SaveAndExit.InstrumentInfo.BatteryLife.Rechargeable";
						string format = this.stringResolver.Value.GetString("String.SaveAndExit.InstrumentInfo.BatteryLife.Rechargeable.BatterySize.Format(BatterySize)");
						batteryLife = string.Format(System.Globalization.CultureInfo.CurrentCulture, format, batterySizeString);
					}
					else
					{
						string format = this.stringResolver.Value.GetString("String.SaveAndExit.InstrumentInfo.BatteryLife.Rechargeable.Format(BatterySize)");
						batteryLife = string.Format(System.Globalization.CultureInfo.CurrentCulture, format, batterySizeString);
					}
				}
				else
				{
					item.LabelKey = "String.SaveAndExit.InstrumentInfo.BatteryLife";
					batteryLife = this.GetBatteryLife(side, batterySizeString);
				}

				item.Description = new UIDataItem { Label = batteryLife };
			}
		}

		/// <summary>
		/// Starts as NotAvailable and becomes On or Off only when the instrument has a push button
		/// and a program change trimmer exists for the side. Locked mirrors the trimmer's read-only
		/// flag, and UpdateBinauralFeature reads it later.
		/// </summary>
		private void UpdateProgramChange(StrictSide side)
		{
			var data = this.LocalProgramChange.Value(side);
			data.State = StateValue.NotAvailable;

			if (Instruments[side].HasAnyPushButton())
			{
				var trimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(this.programChangeTrimmers, side, "ProgramChangeOnOff");
				if (trimmer != null)
				{
					data.State = PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer) ? StateValue.On : StateValue.Off;
					data.Locked = trimmer.IsReadOnly;
				}
			}

			UpdateProgramChangeItem(side, data.State);
		}

		/// <summary>
		/// NotAvailable clears the row label key and leaves a description whose key is null, so the
		/// row shows nothing. It is also passed as a delegate to UpdateBinauralFeature, which uses
		/// it to override one side's display without touching the stored state.
		/// </summary>
		private void UpdateProgramChangeItem(StrictSide side, StateValue feature)
		{
			var// Nullness checked with (a != null)
				item = this.InstrumentSummaryInfoData[side].FeaturesGroup?.Items.SingleOrDefault(item => item.Id == ProgramChange);
			if (item != null)
			{
				item.LabelKey		= feature == StateValue.NotAvailable ? null : "String.SaveAndExit.InstrumentInfo.ProgramChange";
				string? labelKey	= null;
				switch (feature)
				{
					case StateValue.On:
						labelKey = "String.SaveAndExit.InstrumentInfo.ProgramChange.On";
						break;
					case StateValue.Off:
						labelKey = "String.SaveAndExit.InstrumentInfo.ProgramChange.Off";
						break;
				}
				item.Description	= new UIDataItem { LabelKey = labelKey };
			}
		}

		/// <summary>
		/// Unlike program change, a control wheel also counts as a volume control input besides
		/// push buttons.
		/// </summary>
		protected virtual void UpdateVolumeControl(StrictSide side)
		{
			var data = this.LocalVolumeControl.Value(side);
			data.State = StateValue.NotAvailable;

			if (Instruments[side].HasAnyPushButton() || Instruments[side].HasControlWheel())
			{
				var trimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(this.volumeControlTrimmers, side, "VolumeControlOnOff");
				if (trimmer != null)
				{
					data.State = PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer) ? StateValue.On : StateValue.Off;
					data.Locked = trimmer.IsReadOnly;
				}
			}

			UpdateVolumeControlItem(side, data.State);
		}

		/// <summary>
		/// Same layout as the program change item, and also used as the binaural override delegate
		/// for volume control.
		/// </summary>
		protected void UpdateVolumeControlItem(StrictSide side, StateValue feature)
		{
			var// Nullness checked with (a != null)
				item = this.InstrumentSummaryInfoData[side].FeaturesGroup?.Items.SingleOrDefault(item => item.Id == VolumeControl);
			if (item != null)
			{
				item.LabelKey		= feature == StateValue.NotAvailable ? null : "String.SaveAndExit.InstrumentInfo.VolumeControl";
				string? labelKey	= null;
				switch (feature)
				{
					case StateValue.On:
						labelKey = "String.SaveAndExit.InstrumentInfo.VolumeControl.On";
						break;
					case StateValue.Off:
						labelKey = "String.SaveAndExit.InstrumentInfo.VolumeControl.Off";
						break;
				}
				item.Description	= new UIDataItem { LabelKey = labelKey };
			}
		}

		/// <summary>
		/// Available BLE shows an info text and copies its description key into the side's summary
		/// descriptions. When ShowBLEItem returns false the row is blanked. With the base
		/// ShowBLEItem the not-available branch is never reached, because it returns hasBLE.
		/// </summary>
		protected void UpdateBLESupport(StrictSide side)
		{
			var// Nullness checked with (a != null)
				item = this.InstrumentSummaryInfoData[side].FeaturesGroup?.Items.SingleOrDefault(item => item.Id == BLESupport);
			if (item != null)
			{
				bool hasWirelessRF = this.InstrumentHasBLE(side);
				if (this.ShowBLEItem(side, hasWirelessRF))
				{
					if (hasWirelessRF)
					{
						item.Description = new UIDataItem
						{
							LabelKey = "String.SaveAndExit.InstrumentInfo.BLESupport.Available",
							GraphicKey = "Info",
							DescriptionKey = "String.SaveAndExit.InstrumentInfo.BLESupport.Description"
						};
						// The cast reads back the description object created just above so its key
						// can be reused.
						UpdateInstrumentSummaryDescriptions(side, ((UIDataItem)item.Description).DescriptionKey);
					}
					else
						item.Description = new UIDataItem { LabelKey = "String.SaveAndExit.InstrumentInfo.BLESupport.NotAvailable" };
				}
				else
				{
					item.LabelKey = null;
					item.Description = null;
				}
			}
		}

		/// <summary>
		/// Derived classes can return true for instruments without BLE to show the not-available
		/// text instead of hiding the row.
		/// </summary>
		protected virtual bool ShowBLEItem(StrictSide side, bool hasBLE)
		{
			return hasBLE;
		}

		private bool InstrumentHasBLE(StrictSide side)
		{
			var instrument					= Instruments[side];
			// A side without an instrument is treated as having no BLE.
			return instrument != null && instrument.HasWirelessRF();
		}

		/// <summary>
		/// Clears the group and adds a single row only when the feedback indicator manager reports
		/// a persisted risk for this session and side.
		/// </summary>
		private void UpdateFeedbackRisk(StrictSide side)
		{
			var// Nullness checked with (a != null)
				group = this.InstrumentSummaryInfoData[side].FeedbackRiskGroup;
			if (group == null)
				return;

			group.Items.Clear();

			var hasFeedback = this.feedbackIndicatorManager.Value.HasPersistedRisk(this.FittingSupport.Value.SessionId, side);
			if (hasFeedback)
				group.Items.Add(new UIDataItem { Id = FeedbackRisk, LabelKey = "String.SaveAndExit.InstrumentInfo.FeedbackRisk", Description = new UIDataItem() });
		}

		/// <summary>
		/// Tinnitus state is queried per session, not per side, so every side gets the same two
		/// rows when it is on. The rows are added before the two update calls because those look
		/// them up by Id.
		/// </summary>
		protected virtual void UpdateTinnitusFeatures(StrictSide side)
		{
			var// Nullness checked with (a != null)
				group = this.InstrumentSummaryInfoData[side].TinnitusFeaturesGroup;
			if (group == null)
				return;

			group.Items.Clear();

			bool hasTinnitusActive = this.tinnitusSupport.Value.IsTinnitusOn(this.FittingSupport.Value.SessionId);
			if (hasTinnitusActive)
			{
				group.Items.Add(new UIDataItem { Id = TinnitusSoundSupport,	 LabelKey = "String.SaveAndExit.InstrumentInfo.TinnitusSoundSupport",  Description = new UIDataItem() });
				group.Items.Add(new UIDataItem { Id = TinnitusVolumeControl, LabelKey = "String.SaveAndExit.InstrumentInfo.TinnitusVolumeControl", Description = new UIDataItem() });

				UpdateTinnitusSoundSupport(side);
				UpdateTinnitusVolumeControl(side);
			}
		}

		private void UpdateTinnitusSoundSupport(StrictSide side)
		{
			var// Nullness checked with (a != null)
				item = this.InstrumentSummaryInfoData[side].TinnitusFeaturesGroup?.Items.SingleOrDefault(item => item.Id == TinnitusSoundSupport);
			if (item != null)
			{
				item.Description = null; //Reset
				// Active tinnitus program slots for the session are turned into one display string
				// using the tinnitus resource key.
				var tinnitusSlots = this.tinnitusSupport.Value.GetActiveTinnitusProgramSlots(this.FittingSupport.Value.SessionId).ToArray();
				item.Description = new UIDataItem { Label = programInfoProvider.Value.GetProgramsDisplayString(tinnitusSlots, "String.SaveAndExit.InstrumentInfo.TinnitusSoundSupport") };
			}
		}

		private void UpdateTinnitusVolumeControl(StrictSide side)
		{
			var// Nullness checked with (a != null)
				item = this.InstrumentSummaryInfoData[side].TinnitusFeaturesGroup?.Items.SingleOrDefault(item => item.Id == TinnitusVolumeControl);
			if (item != null)
			{
				item.Description		= null; //Reset

				// No description is shown when the side has no tinnitus volume control trimmer;
				// otherwise it uses the On/Off keys shared with volume control.
				var trimmer				= PushButtonTrimmerHelper.TryGetSideTrimmer(this.tinnitusVolumeControlTrimmers, side, "TinnitusVolumeControlOnOff");
				if (trimmer != null)
				{
					bool volumeControl	= PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer);
					item.Description		= new UIDataItem { LabelKey = (volumeControl ? "String.SaveAndExit.InstrumentInfo.VolumeControl.On" : "String.SaveAndExit.InstrumentInfo.VolumeControl.Off") };
				}
			}
		}

		/// <summary>
		/// Reads the BLE device names for each side; only when every entry is null does each side
		/// in Instruments.Sides get the resolved not-present text. The overload below then shows
		/// the first entry as the instrument name.
		/// </summary>
		private void UpdateDeviceLabel()
		{
			var sides = Instruments.Sides;
			Sideable<string?> currentDeviceLabels = deviceManager.Value.GetBleDeviceName(this.FittingSupport.Value.SessionId);

			// Only when no side reports a device name, both sides show the "not present" text.
			if (currentDeviceLabels.All(x => x == null))
			{
				string notPresent = stringResolver.Value.GetString("String.SaveAndExit.InstrumentInfo.GapName.NotPresent");
				sides.ForEach(side => currentDeviceLabels.Assign(side, notPresent));
			}

			UpdateDeviceLabel(currentDeviceLabels);
		}

		/// <summary>
		/// A null sideable gives a null label. Labels from DeviceLabelChangedEvent arrive here
		/// directly and skip the not-present substitution above.
		/// </summary>
		private void UpdateDeviceLabel(Sideable<string?>? labels)
		{
			InstrumentName.Label = labels?.AsEnumerable().FirstOrDefault();
		}

		/// <summary>
		/// Program change and volume control are reconciled separately, each with its own binaural
		/// on/off trimmer and its own row update method.
		/// </summary>
		private void UpdateBinauralFeatures()
		{
			bool binauralProgramChangeOn = BinauralProgramChangeOn();
			UpdateBinauralFeature(this.LocalProgramChange, UpdateProgramChangeItem, binauralProgramChangeOn);

			// Update binaural volume control.
			bool binauralVolumeControlOn = BinauralVolumeControlOn();
			this.UpdateBinauralFeature(this.LocalVolumeControl, this.UpdateVolumeControlItem, binauralVolumeControlOn);
		}

		/// <summary>
		/// Matches UpdateProgramChangeItem and UpdateVolumeControlItem, so either can be passed in
		/// as the display updater.
		/// </summary>
		private delegate void UpdateVCItem(StrictSide side, StateValue feature);

		/// <summary>
		/// Acts only when both sides have a LocalControl and their states differ, and it only
		/// changes the displayed row of one side. If one side is On, the other is shown On when
		/// both the broadband and binaural trimmers are on. Otherwise the other side is shown Off
		/// if it is NotAvailable, a broadband trimmer exists and the On side is unlocked. Example:
		/// Left On unlocked, Right NotAvailable, broadband trimmer present but off gives Right
		/// shown Off.
		/// </summary>
		private void UpdateBinauralFeature(Sideable<LocalControl> localControl, UpdateVCItem updateFunc, bool binauralControlOn)
		{
			if (!localControl.HasBoth())
				return;

			if (localControl.Left.State != localControl.Right.State)
			{
				// If broadband on/off trimmer doesn't exist, use the old logic
				bool hasBroadbandTrimmer	= this.binauralBroadbandTrimmer != null;
				// When the broadband trimmer is absent the value counts as off and every branch
				// that needs it is skipped.
				bool broadbandControlOn		= hasBroadbandTrimmer && PushButtonTrimmerHelper.ExtractTrimmerValue(binauralBroadbandTrimmer);

				if (localControl.AsEnumerable().Any(lc => lc.State == StateValue.On))
				{
					// Exactly one side can be On here, because states differ; that side is taken
					// as active.
					var activeSide			= localControl.StrictSides().First(side => localControl.Value(side).State == StateValue.On);
					var inactiveSide		= activeSide.Flip();
					if (broadbandControlOn && binauralControlOn)
					{
						updateFunc(inactiveSide, StateValue.On);
					}
					else if (hasBroadbandTrimmer && !localControl.Value(activeSide).Locked && (localControl.Value(inactiveSide).State == StateValue.NotAvailable))
						updateFunc(inactiveSide, StateValue.Off);
				}
				else
				{
					// With no side On and the states different, one side is Off and the other
					// NotAvailable; the NotAvailable side is shown Off when a broadband trimmer
					// exists and the Off side is unlocked.
					var offSide				= localControl.StrictSides().First(side => localControl.Value(side).State == StateValue.Off);
					var onSide				= offSide.Flip();
					if (hasBroadbandTrimmer && !localControl.Value(offSide).Locked)
					{
						updateFunc(onSide, StateValue.Off);
					}
				}
			}
		}

		/// <summary>
		/// A missing binaural trimmer counts as binaural program change off.
		/// </summary>
		private bool BinauralProgramChangeOn()
		{
			if (this.binauralProgramChangeTrimmer == null)
				return false;

			return PushButtonTrimmerHelper.ExtractTrimmerValue(this.binauralProgramChangeTrimmer);
		}

		/// <summary>
		/// A missing binaural trimmer counts as binaural volume control off.
		/// </summary>
		private bool BinauralVolumeControlOn()
		{
			if (this.binauralVolumeControlTrimmer == null)
				return false;

			return PushButtonTrimmerHelper.ExtractTrimmerValue(this.binauralVolumeControlTrimmer);
		}

		/// <summary>
		/// NotAvailable is the first member and so the default, which means a new LocalControl
		/// starts as NotAvailable until a trimmer sets it.
		/// </summary>
		protected enum StateValue
		{
			NotAvailable,
			On,
			Off
		}

		/// <summary>
		/// Holds one side's local control state; Locked mirrors the trimmer's read-only flag and
		/// blocks the binaural override that would copy this side's state.
		/// </summary>
		protected class LocalControl
		{
			public StateValue State { get; set; }

			public bool Locked { get; set; }
		}

		private void OnConnectedSidesChanged(ConnectedSidesChangedEvent eventData)
		{
			using (this.Log().CreatePerformanceSensor(nameof(EventHandler), nameof(ConnectedSidesChangedEvent) + "+" + nameof(SaveAndExitViewModelBase)))
			{
				// The summary is rebuilt only while at least one side is connected; when no side
				// is connected the last summary is kept.
				if (eventData.IsAnySideConnected())
					Update();
			}
		}

		private void OnDeviceLabelChanged(DeviceLabelChangedEvent eventData)
		{
			UpdateDeviceLabel(eventData.DeviceLabels);
		}

		/// <summary>
		/// Any trimmer change refreshes only the pediatric overview; the instrument summary waits
		/// for a requery event for this session.
		/// </summary>
		private void OnTrimmerChanged(TrimmerChangedEvent eventData)
		{
			Pediatrics.Update();
		}

		private void OnPreferenceChanged(PreferenceChangedEvent eventData)
		{
			// Only the pediatric-mode-allowed preference matters here; the overview is then
			// reinitialized with the same pediatric client check as in Update.
			if (!eventData.Path.Equals(this.pediatricModeAllowedPath))
				return;

			bool isPedsModeOn = this.clinicalDataManager.Value.GetPediatricClient(this.FittingSupport.Value.SessionId) != null;
			Pediatrics.Initialize(isPedsModeOn);
		}

		/// <summary>
		/// An empty or null key leaves the existing descriptions untouched; otherwise the side's
		/// descriptions item is replaced with one carrying that key.
		/// </summary>
		private void UpdateInstrumentSummaryDescriptions(StrictSide side, string key)
		{
			if (string.IsNullOrEmpty(key))
				return;

			InstrumentSummaryInfoData[side].InstrumentSummaryDescriptions = new UIDataItem
			{
				LabelKey = key
			};
		}
	}
}
