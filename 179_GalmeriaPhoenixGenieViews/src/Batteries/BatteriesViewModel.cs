/*
 * Extends the shared battery view model with the battery replacement steps. On Initialize it
 * decides whether the replacement steps are shown, picks a tutorial video for the first selected
 * instrument's family, and chooses the resource keys for the step 1 title and footer. After that,
 * events update the step visibility and the step 3 message; the two battery-replacement events are
 * ignored unless they carry the active fitting session id. Each subscribe and unsubscribe override
 * calls its base first and then handles the same three events. Help ids, label keys, the video
 * command and battery-reset logging reach the base class through overrides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Batteries;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.InstructionVideos.ConfigurationClasses;
using IBatteryManager = Galmeria.Phoenix.BusinessLogic.DetectConnectManager.IBatteryManager;

namespace Galmeria.Phoenix.GenieViews.Batteries
{
    [Export(typeof(BatteriesViewModel), IsSingleton = false)]
    public class BatteriesViewModel : CommonBatteriesViewModel
    {
        /// <summary>
        /// Lazy wrappers resolve each dependency only when its Value is first read, so none are
        /// touched until the constructor has finished.
        /// </summary>
        private readonly Lazy<IUsageLogger> usageLogger;
        /// <summary>
        /// Set only in Initialize; it stays null when no tutorial video matches the family and none
        /// is marked as default.
        /// </summary>
        private string batteriesTutorialVideoId;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;

        [LanguageChangeAware]
        public string Step1TitleKey
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        [LanguageChangeAware]
        public string Step1InformationKey
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Stays unset until a replacement-history event or a save-error event arrives for the
        /// active session; it then holds the success or error message key.
        /// </summary>
        [LanguageChangeAware]
        public string Step3MessageKey
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public UICommand WatchVideoCommand { get; set; }

        /// <summary>
        /// Most dependencies go only to the base class; remoteAssistanceStatus and selectionSupport
        /// go to the base and are also kept here.
        /// </summary>
        [ImportingConstructor]
        public BatteriesViewModel(
            IViewModelSupport viewModelSupport, 
            Lazy<IUsageLogger> usageLogger, 
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IBatteryManager> batteryManager,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager, 
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<ITemporarySessionManager> temporarySessionManager)
            : base(viewModelSupport, selectionSupport, batteryManager, connectedSidesInfo, instrumentSelectionManager, remoteAssistanceStatus, preferenceManager, temporarySessionManager)
        {
            this.usageLogger = usageLogger;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.configurationManagerSupport = configurationManagerSupport;
            this.selectionSupport = selectionSupport;
        }

        public override void Initialize()
        {
            base.Initialize();

            // An offsite session suppresses the replacement steps even when every other condition
            // holds.
            bool offsiteSessionScenario = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");
            // For example, remote assistance off, a side with a replaceable battery and no offsite
            // session gives true; if any one of these fails, the steps are hidden.
            ShowReplacementSteps = remoteAssistanceStatus.Value.IsOff && AnySideHasReplaceableBattery && !offsiteSessionScenario;

            // First() throws when no instrument is selected, and only the first instrument's
            // family decides which video is used.
            var selectedFamily = selectionSupport.Value.Instruments.First().Family.Name;
            var videoConfiguration = configurationManagerSupport.Value.LoadConfigurationDocument<BatteriesTutorial>("BatteriesTutorial", "CommonUI");
            // A video that lists the family wins, and the default video is the fallback.
            // SingleOrDefault throws if two videos match the same family or two are marked as
            // default. Videos with a null Families list are skipped by the first query.
            var batteriesTutorial = videoConfiguration.Videos.SingleOrDefault(v => v.Families != null && v.Families.Any(f => f.Name == selectedFamily)) ??
                                    videoConfiguration.Videos.SingleOrDefault(v => v.Default == true);
            // The null-conditional leaves the id null when neither query found a video.
            batteriesTutorialVideoId = batteriesTutorial?.Id;

            var shelfModeSupported = EvaluateCondition("IsBatteryProtectionModeSupported");
            // The footer key is null when battery protection mode is unsupported, so there is no
            // footer text.
            Step1InformationKey = shelfModeSupported ? "String.Batteries.Replacement.Step1.Footer" : null;
            // Gives "String.Batteries.Replacement.Step1.Header.ShelfMode" when the mode is
            // supported and "...Header.NoShelfMode" when it is not.
            Step1TitleKey = "String.Batteries.Replacement.Step1.Header." + (shelfModeSupported ? "ShelfMode" : "NoShelfMode");
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Wraps the shared "Launch_SingleInstructionVideos" command; the video to play is
            // exposed separately through BatteriesTutorialVideoId.
            WatchVideoCommand = new UICommand(GetCommand("Launch_SingleInstructionVideos"))
            {
                Id = "LunchBatteryReplacementVideo",
                LabelKey = "String.Batteries.StartTutorial.Label"
            };
        }

        public string BatteriesTutorialVideoId => batteriesTutorialVideoId;

        /// <summary>
        /// The base help id is used when it is non-null; otherwise this fixed help id is the
        /// fallback.
        /// </summary>
        public override string HelpId => base.HelpId ?? "Help.60_EndFitting_RechargeableBatteries";

        public override string RechargeableBatteriesHelpId => "Help.60B_EndFitting_RechargeableBatteries_HowToReplaceBatteries";

        public override string FixedBatteryLabelKey => "String.Batteries.BatteryType.Fixed.Label";

        public override string ReplaceableBatteryLabelKey => "String.Batteries.BatteryType.Replaceable.Label";

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
            SubscribeToEvent<BatteryReplacementHistoryChangedEvent>(OnBatteryReplacementHistoryChangedEvent);
            SubscribeToEvent<SaveBatteryReplacementErrorEvent>(OnSaveBatteryReplacementError);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
            UnsubscribeFromEvent<BatteryReplacementHistoryChangedEvent>(OnBatteryReplacementHistoryChangedEvent);
            UnsubscribeFromEvent<SaveBatteryReplacementErrorEvent>(OnSaveBatteryReplacementError);
        }

        /// <summary>
        /// Forwards the battery lifespans from the base class's reset path to the usage logger.
        /// </summary>
        protected override void LogBatteryReset(IEnumerable<int> lifespans)
        {
            usageLogger.Value.LogCommandActivateBatteryInvoked(lifespans);
        }

        /// <summary>
        /// Routes the request through the shared "OpenHelp" command, passing the help id as the
        /// parameter.
        /// </summary>
        protected override void OpenHelpFile(string helpId)
        {
            GetCommand("OpenHelp").Execute(helpId);
        }

        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            // Recomputes visibility from the event's flag and the replaceable-battery check.
            ShowReplacementSteps = e.IsRemoteAssistanceOff && AnySideHasReplaceableBattery;
        }

        private void OnBatteryReplacementHistoryChangedEvent(BatteryReplacementHistoryChangedEvent e)
        {
            // Replacement events for other fitting sessions must not change this view's message.
            if (e.FittingSessionId != ActiveFittingSessionId)
                return;

            Step3MessageKey = "String.Batteries.Replacement.Step3.Message.Success";
        }

        private void OnSaveBatteryReplacementError(SaveBatteryReplacementErrorEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
                return;

            Step3MessageKey = "String.Batteries.Replacement.Step3.Message.Error";
        }
    }
}
