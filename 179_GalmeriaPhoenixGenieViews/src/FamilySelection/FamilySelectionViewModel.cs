/*
 * Drives the family selection screen: it shows the display mode, opens and closes the family
 * features overview, and moves to the instrument step. The step is taken either by the Simulate
 * command or by a detected-instruments event, which first stores the detected family as the
 * default and tries to enter pediatric fitting mode. Activation state gates the event handler and
 * registers or unregisters the family-selected condition. The display mode is recomputed on
 * initialization and on each activation from whether the session has a pediatric client.
 */
using System;
using System.Linq;
using Prism;

namespace Galmeria.Phoenix.GenieViews.FamilySelection
{
    using Application.BusinessTierFacade;
    using BusinessLogic.ClientManager;
// using BusinessLogic.FittingSessionInterface;
    using Composition;
    using Configuration.FeatureToggles;
    using CommonUI;
    using CommonUI.Preferences;
    using CommonUI.Support;
    using Application.ApplicationCore;
    using GenieViews.UIConditions;
    using System.Windows.Input;
// using Core;
// using CommonUI.FeaturesOverview;

    [Export(new[] { typeof(FamilySelectionViewModel) }, IsSingleton = false)]
    public class FamilySelectionViewModel : PhoenixViewModelBase, IActiveAware
    {
        #region fields

        // Services are wrapped in Lazy, so each is resolved on its first Value access rather than
        // when the view model is built.
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IHcpFamilySelectedCondition> hcpFamilySelectedCondition;
        private readonly Lazy<IPerformanceAreasLogging> performanceAreasLogging;

        // Backing field for IsActive; it starts false, so the detected-instruments handler ignores
        // events until the view is activated.
        private bool isActive;

        #endregion

        #region constructor	

        [ImportingConstructor]
        public FamilySelectionViewModel(
            Lazy<IClinicalDataManager> clinicalDataManager, 
            Lazy<IPreferenceManager> preferenceManager, 
            Lazy<IUsageLogger> usageLogger, 
            Lazy<Galmeria.Phoenix.CommonUI.Support.IFittingSupport> fittingSupport,
            Lazy<IHcpFamilySelectedCondition> hcpFamilySelectedCondition,
            Lazy<IPerformanceAreasLogging> performanceAreasLogging,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.clinicalDataManager = clinicalDataManager;
            this.preferenceManager = preferenceManager;
            this.usageLogger = usageLogger;
            this.fittingSupport = fittingSupport;
            this.hcpFamilySelectedCondition = hcpFamilySelectedCondition;
            this.performanceAreasLogging = performanceAreasLogging;
        }

        #endregion

        #region Initialize
        public override void Initialize()
        {
            base.Initialize();
            // Computed here and again in OnActivate, so the mode reflects the session's pediatric
            // client both at start-up and on each return to the view.
            this.DisplayMode = this.GetDisplayMode();
        }
        #endregion

        #region Commands

        protected override void AddCommands()
        {
            base.AddCommands();

            this.DisplayFeaturesCommand = new UICommand(ExecuteDisplayFeatures)
            {
                LabelKey = "String.FamilySelection.Content.Features"
            };

            // The Id gives this command a fixed identity, unlike DisplayFeaturesCommand, which has
            // only a label.
            this.SimulateCommand = new UICommand(ExecuteSimulate)
            {
                LabelKey = "String.FamilySelection.Content.Simulate",
                Id = "FamilySelectionSimulateCommand"
            };
        }

        protected override void RegisterCommands()
        {
            base.RegisterCommands();

            RegisterCommand(new UICommand(FamilySelectionCloseFeaturesOverviewCommandExecute) { Id = ApplicationCommandsNames.CloseFeaturesOverview }); // the command id 179 keeps in ApplicationCommandsNames (InstrumentSelectionViewModel registers the same "CloseFeaturesOverview")
        }

        private void FamilySelectionCloseFeaturesOverviewCommandExecute()
        {
            this.ShowFamilyFeaturesOverview = false;
        }
        #endregion

        #region SubscribeToEvents

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // EventThread.Caller runs the handler on the publishing thread.
            this.SubscribeToEvent<ApplyingDetectedInstrumentsEvent>(OnApplyingDetectedInstruments, EventThread.Caller);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            this.UnsubscribeFromEvent<ApplyingDetectedInstrumentsEvent>(OnApplyingDetectedInstruments);
        }

        #endregion

        #region Properties
        // Set true only by the features command; set false by the close command and on
        // deactivation, so the overview never stays open across a leave-and-return.
        public bool ShowFamilyFeaturesOverview
        {
            get { return this.GetBackingValue<bool>(); }

            private set { this.SetBackingValue(value); }
        }

        public string DisplayMode
        {
            get { return this.GetBackingValue<string>(); }
            private set { this.SetBackingValue(value); }
        }

        public UICommand DisplayFeaturesCommand { get; private set; }        

        public UICommand SimulateCommand
        {
            get { return this.GetBackingValue<UICommand>(); }
            private set { this.SetBackingValue(value); }
        }

        #endregion
         
        #region Commands
        public override string HelpId
        {
            get { return "Help.5_SelectFamilyScreen"; }
        }		
        private void ExecuteDisplayFeatures()
        {            
            // The usage log entry is written before the overview is shown.
            usageLogger.Value.LogCommandShowTableOfFeaturesInvoked();

            this.ShowFamilyFeaturesOverview = true;
        }


        // Unlike the detected-instruments path, this neither stores a default family nor tries
        // pediatric mode; it only enables the condition, logs the step change and runs the
        // To_InstrumentStep command with a null parameter.
        private void ExecuteSimulate()
        {
            this.hcpFamilySelectedCondition.Value.Enable();
            this.performanceAreasLogging.Value.OnChangingStep("Welcome", "To_InstrumentStep");
            ((ICommand)GetCommand("To_InstrumentStep")).Execute(null);
        }

        private void OnApplyingDetectedInstruments(ApplyingDetectedInstrumentsEvent e)
        {
            // Inactive instances ignore the event, so only the visible family selection screen
            // reacts to detected instruments.
            if (this.IsActive)
            {
                // Only the first detected instrument is used; with an empty list, FirstOrDefault
                // and the null-conditional give a null familyKey, and that null is passed to
                // SetPreference.
                var detectedInstrument = e.DetectedInstruments.AsEnumerable().FirstOrDefault();
                var familyKey = detectedInstrument?.Family;
                this.preferenceManager.Value.SetPreference(InstrumentSelectionPreferencePaths.DefaultFamilyPath, familyKey);

                this.hcpFamilySelectedCondition.Value.Enable();
                // Pediatric mode is attempted before navigating, so the instrument step starts
                // with the session already switched if the attempt succeeds.
                this.clinicalDataManager.Value.TryToEnterPediatricFittingMode(this.fittingSupport.Value.SessionId);
                this.performanceAreasLogging.Value.OnChangingStep("Welcome", "To_InstrumentStep");
                ((ICommand)GetCommand("To_InstrumentStep")).Execute(null);

                // Runs after navigation and removes the consent-missing notification for the
                // current fitting session.
                ClearConversationActivityNotificationMessage();
            }
        }

        private void ClearConversationActivityNotificationMessage()
        {
            PublishEvent(new RemoveNotificationCenterMessageEvent()
            {
                FittingSessionId = this.fittingSupport.Value.SessionId,
                NotificationId = "ConversationActivityConsentMissingMessageId"
            });
        }

        private string GetDisplayMode()
        {
            var sessionId = this.fittingSupport.Value.SessionId;
            // Returns "Pediatric" whenever GetPediatricClient gives a non-null client for the
            // session, otherwise "Normal".
            return this.clinicalDataManager.Value.GetPediatricClient(sessionId) == null ? "Normal" : "Pediatric";
        }
        #endregion

        #region IActiveAware implementation

        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                // Setting the same value again is a no-op, which keeps Register and Unregister
                // from running twice and avoids duplicate change events.
                if (value == this.isActive)
                {
                    return;
                }

                this.isActive = value;
                // The change event fires before OnActivate or OnDeactivate, so listeners see the
                // new flag before the condition is registered or unregistered.
                this.IsActiveChanged(this, EventArgs.Empty);

                if (value)
                {
                    this.OnActivate();
                }
                else
                {
                    this.OnDeactivate();
                }
            }
        }

        private void OnActivate()
        {
            this.hcpFamilySelectedCondition.Value.Register();
            this.DisplayMode = this.GetDisplayMode();
        }
        // Closing the overview here means a re-activated screen always starts with it hidden.
        private void OnDeactivate()
        {
            this.hcpFamilySelectedCondition.Value.Unregister();
            this.ShowFamilyFeaturesOverview = false;
        }
        #endregion
        #region Changed events        

        // The empty delegate keeps the event non-null, so IsActive can raise it without a null
        // check.
        public event EventHandler IsActiveChanged = delegate { };

        #endregion
    }
}
