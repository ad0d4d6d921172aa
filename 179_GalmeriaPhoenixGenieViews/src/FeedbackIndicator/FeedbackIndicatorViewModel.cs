/*
 * Drives one side's feedback risk indicator and its expandable explanation popup. The module sets
 * Side. The view model then reacts to connection, risk, mute, session, navigation, preference and
 * trimmer events, checking session and side where the event carries them. In response it tells the
 * feedback indicator manager to start, stop or pause risk measurement. Incoming risk keys are kept
 * in FeedbackRisk, and UpdateFeedbackIndicatorStatus turns them into
 * IsFeedbackIndicationAvailable. Initialize must run before anything reaches HideIndicator or
 * UpdateFeedbackIndicatorStatus, because both dereference FeedbackIndicatorPopupData, which
 * Initialize creates.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.ApplicationCore.PhoenixConverters;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.Application.BusinessTierFacade.ExternalIO;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.GenieViews.FeedbackIndicator
{
    [Export(new Type[] { typeof(FeedbackIndicatorViewModel) }, IsSingleton = false)]
    public class FeedbackIndicatorViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IFeedbackIndicatorManager> feedbackIndicatorManager;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<INavigationControl> navigationControl;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        // Only sessions active for the Acoustics owner get through OnConnectedSidesChanged;
        // connection events for any other session are ignored.
        private readonly TemporarySessionOwner[] friendlyTemporarySessionOwners = { TemporarySessionOwner.CommonOwners.Acoustics };

        // Set in the constructor. It hides the indicator and pauses measurement for Side, and Side
        // is read when the action runs, not when it is built.
        public Action PauseIndicatorAction;

        [ImportingConstructor]
        public FeedbackIndicatorViewModel(IViewModelSupport viewModelSupport, Lazy<IProvideFittingSession> provideFittingSession, Lazy<IFeedbackIndicatorManager> feedbackIndicatorManager, Lazy<IPreferenceManager> preferenceManager, Lazy<ITrimmerManager> trimmerManager, Lazy<INavigationControl> navigationControl, Lazy<ITemporarySessionManager> temporarySessionManager, Lazy<ISelectionSupport> selectionSupport)
            : base(viewModelSupport)
        {
            this.provideFittingSession = provideFittingSession;
            this.feedbackIndicatorManager = feedbackIndicatorManager;
            this.preferenceManager = preferenceManager;
            this.trimmerManager = trimmerManager;
            this.navigationControl = navigationControl;
            this.temporarySessionManager = temporarySessionManager;
            this.selectionSupport = selectionSupport;

            PauseIndicatorAction = () =>
            {
                HideIndicator();
                this.feedbackIndicatorManager.Value.SetPauseRiskMeasurement(this.provideFittingSession.Value.SessionId, Side, true);
            };
        }

        public HierarchicalUIData FeedbackIndicatorPopupData { get; private set; }

        public ICommand ToggleRiskNotification { get; private set; }

        public string FeedbackRisk
        {
            get => this.GetBackingValue<string>();
            set => this.SetBackingValue(value);
        }

        public bool IsFeedbackIndicationAvailable
        {
            get => this.GetBackingValue<bool>();
            set => this.SetBackingValue(value);
        }

        public StrictSide Side
        {
            get => this.GetBackingValue<StrictSide>();
            set => this.SetBackingValue(value);
        }

        public bool SuggestClosedVent
        {
            get => this.GetBackingValue<bool>();
            set => this.SetBackingValue(value);
        }

        private string OrganizerStep { get; set; }

        private string FittingTask { get; set; }

        // Formats the localized header with a side-name resource; any Side other than Left gets
        // the right-side string.
        private string FeedbackIndicatorHeader
        {
            get
            {
                string headerFormat = PhoenixStringExtension.GetString("String.FeedbackIndicator.Header.Format(Side)");
                string sideName = PhoenixStringExtension.GetString(Side == StrictSide.Left
                    ? "String.Common.SideHeader.LeftSide.Upper"
                    : "String.Common.SideHeader.RightSide.Upper");
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, headerFormat, sideName);
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Navigation state is read once here and then kept current by OnNavigationChanged; a
            // null navigation control leaves both values null.
            FittingTask = navigationControl.Value?.Task;
            OrganizerStep = navigationControl.Value?.OrganizerStep;
            // Must come before UpdateFeedbackIndicatorStatus, which reads
            // FeedbackIndicatorPopupData.IsExpanded.
            InitializeFeedbackIndicatorPopupData();
            // The checkbox state drives expansion, and while the popup is expanded
            // UpdateFeedbackIndicatorStatus leaves IsFeedbackIndicationAvailable as it is.
            ToggleRiskNotification = new UICommand<bool>(isChecked => { FeedbackIndicatorPopupData.IsExpanded = isChecked; });
            UpdateFeedbackIndicatorStatus();
        }

        // Builds a two-level tree: the header node holds one node (Description1), whose items are
        // Description2, Description3 only when SuggestClosedVent is true, and Description4. That
        // gives three items with the suggestion and two without. SuggestClosedVent is read only
        // here, so a later change does not alter the list.
        private void InitializeFeedbackIndicatorPopupData()
        {
            // The header is assigned once as Label and is also handed to SetResourceLabelDelegate
            // as a getter after the items are added.
            FeedbackIndicatorPopupData = new HierarchicalUIData
            {
                Label = FeedbackIndicatorHeader,
                IsExpandable = true,
                IsExpanded = false
            };

            HierarchicalUIData riskInformation = new HierarchicalUIData { LabelKey = "String.FeedbackIndicator.Description1" };
            riskInformation.Items.Add(new UIDataItem { LabelKey = "String.FeedbackIndicator.Description2" });
            if (SuggestClosedVent)
            {
                riskInformation.Items.Add(new UIDataItem { LabelKey = "String.FeedbackIndicator.Description3" });
            }

            riskInformation.Items.Add(new UIDataItem { LabelKey = "String.FeedbackIndicator.Description4" });

            FeedbackIndicatorPopupData.Items.Add(riskInformation);
            ((UIDataItem)FeedbackIndicatorPopupData).SetResourceLabelDelegate(() => FeedbackIndicatorHeader);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Every subscription here has a matching unsubscribe with the same handler below, so
            // adding an event needs both.
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.Synchronous);
            this.SubscribeToEvent<FeedbackIndicatorChangedEvent>(OnFeedbackIndicatorStatusChanged, EventThread.Synchronous);
            this.SubscribeToEvent<MuteStatusChangedEvent>(OnMuteStatusChangedEvent, EventThread.Synchronous);
            this.SubscribeToEvent<SessionClosedEvent>(OnSessionClosed, EventThread.Synchronous);
            this.SubscribeToEvent<NavigationChangedEvent>(OnNavigationChanged, EventThread.Synchronous);
            this.SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChangedEvent, EventThread.Synchronous);
            this.SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged, EventThread.Synchronous);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<FeedbackIndicatorChangedEvent>(OnFeedbackIndicatorStatusChanged);
            UnsubscribeFromEvent<MuteStatusChangedEvent>(OnMuteStatusChangedEvent);
            UnsubscribeFromEvent<SessionClosedEvent>(OnSessionClosed);
            UnsubscribeFromEvent<NavigationChangedEvent>(OnNavigationChanged);
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChangedEvent);
            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
        }

        // Acts when support is on and any changed path in this session is this side's AntiFeedback
        // LimitSource. Measurement is paused exactly when that trimmer now reads Measured, and in
        // that case the persisted risk is cleared too. E.g. Left LimitSource set to Measured on
        // the left view model gives pause true plus a clear; any other value gives pause false.
        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (e.FittingSessionId == provideFittingSession.Value.SessionId
                && HasFeedbackIndicatorSupport()
                && e.TrimmerPath.Any(p =>
                    TrimmerPath.GetPart(p, TrimmerPathKey.FeedbackSubSystem) == "AntiFeedback"
                    && TrimmerPath.GetPart(p, TrimmerPathKey.Parameter) == "LimitSource"
                    && TrimmerPath.GetPart(p, TrimmerPathKey.StrictSide) == Side.ToString()))
            {
                // Read again from the trimmer manager rather than taken from the event's paths.
                var hasMeasurement = HasFeedbackMeasurement;
                feedbackIndicatorManager.Value.SetPauseRiskMeasurement(e.FittingSessionId, Side, hasMeasurement);
                if (hasMeasurement)
                {
                    feedbackIndicatorManager.Value.ClearPersistedRisk(e.FittingSessionId, Side);
                }
            }
        }

        // Builds at most one path, for Side, and only when Side is among the available sides;
        // otherwise it returns false without querying trimmers. Returns true when any returned
        // LimitSource value equals Measured.
        private bool HasFeedbackMeasurement
        {
            get
            {
                var trimmerPaths = selectionSupport.Value.AvailableSides
                    .Where(side => side == Side)
                    .Select(side =>
                        TrimmerPath.Create(SystemPart.Fitting, side,  ProgramSlot.CurrentProgram, "AntiFeedback", "LimitSource"))
                    .ToArray();

                if (trimmerPaths.Any())
                {
                    var trimmer = trimmerManager.Value.GetTrimmers(provideFittingSession.Value.SessionId, trimmerPaths.ToArray()).Any(t => t.Value == "Measured");
                    return trimmer;
                }

                return false;

            }
        }

        // Acts only on a change to ShowClassicFeedbackLimits, and only while
        // HasFeedbackIndicatorSupport is true.
        private void OnPreferenceChangedEvent(PreferenceChangedEvent e)
        {
            if (e.Path.Equals(GraphPreferencePaths.ShowClassicFeedbackLimits) && HasFeedbackIndicatorSupport())
            {
                if (IsFeedbackRiskAssessmentEnabled)
                {
                    // This call takes only the session, not Side, and passes false where
                    // SetFeedbackRiskState passes !IsValidTool.
                    feedbackIndicatorManager.Value.StartRiskMeasurement(provideFittingSession.Value.SessionId, false);
                }
                else
                {
                    feedbackIndicatorManager.Value.StopRiskMeasurement(provideFittingSession.Value.SessionId, StrictSide.Left);
                    feedbackIndicatorManager.Value.StopRiskMeasurement(provideFittingSession.Value.SessionId, StrictSide.Right);
                    HideIndicator();
                }
            }
        }

        // The order matters: the popup is collapsed before UpdateFeedbackIndicatorStatus runs,
        // because that method skips recomputing availability while the popup is expanded.
        private void HideIndicator()
        {
            FeedbackRisk = string.Empty;
            FeedbackIndicatorPopupData.IsExpanded = false;
            UpdateFeedbackIndicatorStatus();
        }

        // Stores the new step and task, then pauses this side exactly when the tool is not valid.
        // E.g. moving to InSituAudiometry within FittingStep hides the indicator and pauses, while
        // moving to a task outside the disabled list passes pause false.
        private void OnNavigationChanged(NavigationChangedEvent e)
        {
            OrganizerStep = e.OrganizerStep;
            FittingTask = e.Task;

            var isValidTool = IsValidTool;
            if (!isValidTool)
            {
                HideIndicator();
            }

            feedbackIndicatorManager.Value.SetPauseRiskMeasurement(provideFittingSession.Value.SessionId, Side, !isValidTool);
        }

        // Inverted preference: showing the classic feedback limits turns risk assessment off.
        private bool IsFeedbackRiskAssessmentEnabled => !preferenceManager.Value.GetPreference<bool>(GraphPreferencePaths.ShowClassicFeedbackLimits);
        // Valid only in FittingStep with a task outside FeedbackIndicatorModule's disabled list;
        // && evaluates the task check only when the step is FittingStep.
        private bool IsValidTool => IsValidOrganizerStep(OrganizerStep) && IsValidTask(FittingTask);

        private static bool IsValidOrganizerStep(string organizerStep)
        {
            return organizerStep == "FittingStep";
        }

        private bool IsValidTask(string taskName)
        {
            return FeedbackIndicatorModule.IsFeedbackIndicatorTool(taskName);
        }

        // Mute drives the pause flag only in a valid tool; otherwise an unmute would clear the
        // pause that OnNavigationChanged set for an invalid tool.
        private void OnMuteStatusChangedEvent(MuteStatusChangedEvent e)
        {
            if (e.FittingSessionId == provideFittingSession.Value.SessionId && e.Side == Side && IsValidTool)
            {
                feedbackIndicatorManager.Value.SetPauseRiskMeasurement(provideFittingSession.Value.SessionId, Side, e.Muted);
            }
        }

        // Hides the indicator for any close of this session; measurement calls are not made here.
        private void OnSessionClosed(SessionClosedEvent e)
        {
            if(e.FittingSessionId == provideFittingSession.Value.SessionId)
                HideIndicator();
        }

        // Outside a valid tool the risk is forced to NoRisk. Inside one, an uncertain key leaves
        // FeedbackRisk at the previous key, so an uncertain update after a risk keeps that risk.
        private void OnFeedbackIndicatorStatusChanged(FeedbackIndicatorChangedEvent e)
        {
            if (e.FittingSessionId == provideFittingSession.Value.SessionId && e.Side == Side)
            {
                if (IsValidTool)
                {
                    FeedbackRisk = e.RiskKey.HasUncertain() ? FeedbackRisk : e.RiskKey;
                }
                else
                {
                    FeedbackRisk = "NoRisk";
                }

                UpdateFeedbackIndicatorStatus();
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            if (temporarySessionManager.Value.GetActiveSessionIds(friendlyTemporarySessionOwners).Contains(e.FittingSessionId))
            {
                SetFeedbackRiskState(e);
            }
        }

        // Starts measurement when this side has just connected and support is on, passing
        // !IsValidTool. It stops and hides only when the side is missing from NewSides but was
        // expected, so a side that stays connected triggers neither branch.
        private void SetFeedbackRiskState(ConnectedSidesChangedEvent e)
        {
            if (e.NewlyConnectedSides().Contains(Side))
            {
                if (HasFeedbackIndicatorSupport())
                {
                    feedbackIndicatorManager.Value.StartRiskMeasurement(e.FittingSessionId, !IsValidTool);
                }
            }
            else if (!e.NewSides.Contains(Side) && e.ExpectingSide(Side))
            {
                feedbackIndicatorManager.Value.StopRiskMeasurement(e.FittingSessionId, Side);
                HideIndicator();
            }
        }

        // Leaves IsFeedbackIndicationAvailable unchanged for an uncertain risk or an expanded
        // popup. Otherwise it becomes true only when support is on and HasRisk holds for
        // FeedbackRisk.
        private void UpdateFeedbackIndicatorStatus()
        {
            if (FeedbackRisk.HasUncertain())
            {
                return;
            }

            if (!FeedbackIndicatorPopupData.IsExpanded)
            {
                IsFeedbackIndicationAvailable = HasFeedbackIndicatorSupport() && FeedbackRisk.HasRisk();
            }
        }

        // Requires both that risk assessment is enabled in preferences and that the
        // IsFeedbackIndicatorAvailable condition evaluates to true.
        private bool HasFeedbackIndicatorSupport()
        {
            return IsFeedbackRiskAssessmentEnabled && EvaluateCondition("IsFeedbackIndicatorAvailable");
        }
    }
}
