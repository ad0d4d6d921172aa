/*
 * Drives the data logging sound equalizer tool by overriding hooks of a shared base view model. It
 * reads equalizer data and tool availability from the data logging manager. Most overrides branch
 * on one feature toggle that switches labels, curve types, axes and program ordering between two
 * layouts. On open it clears session data, shows an info banner when the toggle is on, and logs
 * the tool change. On close it removes the banner and publishes an event with the active fitting
 * session id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.DataLogging;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using SoundEqualizerData = Galmeria.Phoenix.BusinessLogic.MemoryDataManager.SoundEqualizerData;

namespace Galmeria.Phoenix.GenieViews.DataLoggingSoundEqualizer
{
    [Export(typeof(SoundEqualizerViewModel), IsSingleton = false)]
    public class SoundEqualizerViewModel : SoundEqualizerViewModelBase
    {
        private const string SoundEqualizerNotificationKey = "String.DataLogging.SoundEqualizer.InfoBanner";
        private readonly Lazy<IDataLoggingManager> dataLoggingManager;
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<IUsageLogger> usageLogger;
        /// <summary>
        /// Lazy, so one id is created on first use and reused for both the request and the close;
        /// each instance has its own id because the export is not a singleton.
        /// </summary>
        private readonly Lazy<Guid> soundEqualizerNotificationId = new Lazy<Guid>(Guid.NewGuid);

        /// <summary>
        /// Filled only in SetGraphLabels, and only while the toggle is on; otherwise both side
        /// collections stay empty.
        /// </summary>
        public ObservableSideable<UICollection<string>> GraphLabels { get; } = new ObservableSideable<UICollection<string>>
        {
            Left = new UICollection<string>(),
            Right = new UICollection<string>()
        };

        [ImportingConstructor]
        public SoundEqualizerViewModel(Lazy<IDataLoggingManager> dataLoggingManager,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<INotificationService> notificationService,
            Lazy<IUsageLogger> usageLogger,
            IViewModelSupport viewModelSupport)
            : base(programInfoProvider, viewModelSupport)
        {
            this.dataLoggingManager = dataLoggingManager;
            this.notificationService = notificationService;
            this.usageLogger = usageLogger;
        }

        public override void Initialize()
        {
            // Clearing comes before base.Initialize, so any data the base fetches through
            // GetSoundEqualizerData during initialization is read after the clear.
            dataLoggingManager.Value.ClearSessionsData();
            base.Initialize();
            if (IsFeatureEnabled(FeatureName.ApplyXsestationFromDataLogging))
            {
                // The banner's only action, Cancel, has an empty callback; the banner is keyed by
                // the lazy id so cleanup can find it later.
                notificationService.Value.RequestNotification(
                    new Dictionary<string, Action>
                    {
                        { "Cancel", () => {}}
                    }, SoundEqualizerNotificationKey,
                    Severity.Info, soundEqualizerNotificationId.Value);
            }

            usageLogger.Value.LogToolChangedEvent(Name);
        }

        public override void CleanupAfterClosing()
        {
            // Checked first because the banner may never have been requested (toggle off) or may
            // no longer be open.
            if (notificationService.Value.IsNotificationOpened(soundEqualizerNotificationId.Value))
            {
                notificationService.Value.CloseNotifications(soundEqualizerNotificationId.Value);
            }

            base.CleanupAfterClosing();
            // Published after base cleanup, carrying the session id that is active at that moment.
            PublishEvent(new InstrumentLoggingDataReadyEvent
            {
                FittingSessionId = ActiveFittingSessionId,
            });
        }

        /// <summary>
        /// Left programs are used in their given order. When the toggle is off, right programs are
        /// reversed in place, e.g. [P1, P2, P3] becomes [P3, P2, P1]; this also reorders the
        /// caller's list object.
        /// </summary>
        protected override void InitializeProgramsCommandCollection(StrictSide side, List<UICommand> programCommands)
        {
            if (side == StrictSide.Left)
            {
                LeftPrograms.Reset(programCommands);
            }
            else
            {
                if (!IsFeatureEnabled(FeatureName.ApplyXsestationFromDataLogging))
                {
                   programCommands.Reverse();
                }
                
                RightPrograms.Reset(programCommands);
            }
        }

        protected override void SetGraphLabels(StrictSide side)
        {            
            if (IsFeatureEnabled(FeatureName.ApplyXsestationFromDataLogging))
            {
                // Zip pairs the top and bottom labels by position and prefers the top one unless
                // it is null or empty; e.g. top ["", "2"] and bottom ["1", "3"] give ["1", "2"].
                // The result is only as long as the shorter sequence.
                var graphValues = TopGraphLabelValues.Value(side).Zip(BottomGraphLabelValues.Value(side),
                    (top, bottom) => !string.IsNullOrEmpty(top) ? top : bottom);

                var valueFormatString = GetLocalizedString("String.DataLogging.SoundEqualizer.Graph.Format(Value)");
                // Empty or null values pass through unformatted, so gaps in the labels stay blank.
                GraphLabels[side].Reset(graphValues.Select(graphValue =>
                    (string.IsNullOrEmpty(graphValue) ? graphValue : string.Format(valueFormatString, graphValue))));
            }

            // Runs in both toggle states, after GraphLabels has been refreshed.
            base.SetGraphLabels(side);
        }

        protected override Sideable<SoundEqualizerData[]> GetSoundEqualizerData()
        {
            return dataLoggingManager.Value.GetSoundEqualizerData();
        }

        protected override bool IsToolAvailable()
        {
            return dataLoggingManager.Value.GetAvailableTools()
                .Contains(DataLoggingConstants.SoundEqualizerTabId);
        }

        protected override string GetProgramDescription(ProgramSlot program)
        {
            // No program slot gets a description in this view.
            return null;
        }

        protected override string GetProgramSlotLabel(ProgramSlot program,
            ProgramTemplate programTemplate,
            Rationale rationale)
        {
            // With the toggle off, the label uses the template and rationale; with it on, only the
            // slot is used.
            if (!IsFeatureEnabled(FeatureName.ApplyXsestationFromDataLogging))
            {
                return programInfoProvider.Value.GetProgramDisplayString(
                    program, programTemplate, rationale, null);
            }

            return programInfoProvider.Value.GetProgramSlotDisplayString(program, null);
        }

        protected override string GetProgramGraphicId(int programNumber)
        {
            if (!IsFeatureEnabled(FeatureName.ApplyXsestationFromDataLogging))
            {
                // For example, program 2 gives "Program2"; with the toggle on no graphic id is
                // supplied.
                return "Program" + programNumber;
            }

            return null;
        }

        /// <summary>
        /// Empty body, so any call to this step from the base does nothing here.
        /// </summary>
        protected override void UpdateCombinedPrograms()
        {
        }

        protected override string GetTopCurveType()
        {
            if (!IsFeatureEnabled(FeatureName.ApplyXsestationFromDataLogging))
            {
                return base.GetTopCurveType();
            }

            // With the toggle on, the top and bottom curves share this one curve type.
            return "SoundEqualizerLogging";
        }

        protected override string GetBottomCurveType()
        {
            if (!IsFeatureEnabled(FeatureName.ApplyXsestationFromDataLogging))
            {
                return base.GetBottomCurveType();
            }

            return "SoundEqualizerLogging";
        }

        protected override void SetupAxisConfiguration()
        {
            // X axes show string labels taken from each tuple's Item1, and are hidden while the
            // toggle is on.
            foreach (var axis in new[] { BottomLeftXAxis, TopLeftXAxis, BottomRightXAxis, TopRightXAxis })
            {
                axis.AxisType = AxisType.StringLabels;
                axis.LabelKeyMemberPath = nameof(Tuple<string, string>.Item1);
                axis.ShowAxis = !IsFeatureEnabled(FeatureName.ApplyXsestationFromDataLogging);
            }

            foreach (var axis in new[] { BottomYAxis, TopYAxis })
            {
                // With a step of 2, the top axis range 0 to 8 gives ticks at 0, 2, 4, 6 and 8.
                axis.AxisType = AxisType.NumericDecibel;
                axis.LabelKey = "String.Common.Decibel";
                axis.MajorStep = 2;
                axis.MinorStep = 2;
                axis.ShowAxis = true;
            }

            //To get discontinuity at 0, this need to be closed against 0
            TopYAxis.Minimum = IsFeatureEnabled(FeatureName.ApplyXsestationFromDataLogging) ? 0.0 : -0.0001;
            // Top spans up to +8 dB and bottom spans -8 to 0 dB, so the two graphs meet at zero
            // and together cover -8 to +8 dB.
            TopYAxis.Maximum = 8;

            BottomYAxis.Minimum = -8;
            BottomYAxis.Maximum = 0;
        }

        public override string HelpId => "Help.70F_Fitting_DataLogging_SoundEqualizer";

        public void ConfigureUsageLoggingViewName(string toolNameToLog)
        {
            // Overwrites the base class's toolName field; the module calls this from its view
            // factory callback.
            toolName = toolNameToLog;
        }
    }
}
