/*
 * Drives the setup step of the auto-fit flow. It holds the measurement-method and rationale
 * collections, decides whether the test box is offered, and keeps the rationale list in step with
 * session events. The constructor builds both collections from the injected services. Initialize
 * then corrects the stored measurement method preference, refreshes the methods, pushes the
 * preference to the business layer and builds the rationale items. Event handlers act only on
 * events for the active fitting session. Program manager and connection callbacks rebuild or
 * refresh the rationales.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.Events;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.AutoFit;
using Galmeria.Phoenix.GenieViews.ExternalMeasurement;
using MeasurementMethod = Galmeria.Phoenix.BusinessLogic.MeasurementMethod;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepSetup;

[Export(typeof(AutoFitStepSetupViewModel), IsSingleton = false)]
public class AutoFitStepSetupViewModel : AutoFitStepViewModelBase, IProgramManagerStateChangedAware, IIsConnectingChangedAware
{
    private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;
    private readonly Lazy<IWaitIndicator> waitIndicator;
    private readonly Lazy<IAutoFitUsageLogging> usageLogging;

    private bool IsStandalone => EvaluateCondition("IsStandalone", ActiveFittingSessionId);

    [ImportingConstructor]
    public AutoFitStepSetupViewModel(Lazy<IAutoFitManager> autoFitManager,
                                     Lazy<ITemporarySessionManager> temporarySessionManager,
                                     Lazy<IFittingSupport> fittingSupport,
                                     Lazy<ISelectionSupport> selectionSupport,
                                     Lazy<IMuteSupport> muteSupport,
                                     IViewModelSupport viewModelSupport,
                                     Lazy<ISortingService> sortingService,
                                     Lazy<IAutoFitPreferenceManager> preferenceManager,
                                     Lazy<IAutoFitStepNumberResolver> stepNumberResolver,
                                     Lazy<IWaitIndicator> waitIndicator,
                                     Lazy<IAutoFitUsageLogging> usageLogging)
        : base(temporarySessionManager, fittingSupport, selectionSupport, muteSupport,
               viewModelSupport, stepNumberResolver, AutoFitStep.Setup)
    {
        this.preferenceManager = preferenceManager;
        this.waitIndicator = waitIndicator;
        this.usageLogging = usageLogging;
        // The lazy services are resolved here with .Value, so both collections receive concrete
        // instances at construction time.
        MeasurementMethods = new MeasurementMethodCollection(autoFitManager.Value, this.preferenceManager.Value, fittingSupport.Value, this.usageLogging.Value);
        // The session id and the Is704RevisionEnabled state are read once here and passed in,
        // while the rationale items themselves are created later in Initialize.
        Rationales = new GenieRationaleCollection(FittingSupport.Value.SessionId, autoFitManager.Value, sortingService.Value, "ProgramManager.Rationales", viewModelSupport.ConditionCatalog.Value, this.waitIndicator.Value, this.usageLogging.Value, IsFeatureEnabled(FeatureName.Is704RevisionEnabled));
    }
    
    public bool IsTestBoxAvailable
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }

    public RationaleCollection Rationales { get; private set; }

    public MeasurementMethodCollection MeasurementMethods { get; private set; }

    public bool IsBcExclusionWarningVisible
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }

    public override void Initialize()
    {
        base.Initialize();
        // The test box is offered only when its feature toggle is on and the session is not
        // standalone. For example, a standalone session with the toggle on gives false.
        IsTestBoxAvailable = IsFeatureEnabled(FeatureName.IsTestBoxEnabled) && !IsStandalone;
        IsBcExclusionWarningVisible = false;
        // This call must follow the IsTestBoxAvailable assignment because the check reads it. It
        // must also precede RefreshItems and the business update so that both see the corrected
        // preference.
        ValidateMeasurementMethodPreference();
        MeasurementMethods.RefreshItems();
        MeasurementMethods.SetMeasurementMethodInBusinessFromPreferences();
        Rationales.CreateItems();
    }

    private void ValidateMeasurementMethodPreference()
    {
        var measurementMethod = preferenceManager.Value.GetMeasurementMethod();

        // A stored REM preference without a test box is replaced by EarSimulator; every other
        // combination leaves the preference unchanged.
        if (!IsTestBoxAvailable && measurementMethod == MeasurementMethod.REM)
        {
            preferenceManager.Value.SetMeasurementMethod(MeasurementMethod.EarSimulator);
        }
    }
        
    protected override void SubscribeToEvents()
    {
        // When the view model is not active, the method returns before base.SubscribeToEvents, so
        // neither the base handlers nor these handlers are attached.
        if (!IsActive)
        {
            return;
        }
        base.SubscribeToEvents();
        SubscribeToEvent<AutoFitRationaleChangedEvent>(OnAutoFitRationaleChanged);
        SubscribeToEvent<AutoFitSessionOpenedEvent>(OnAutoFitSessionOpened);
        SubscribeToEvent<AutoFitAvailableRationalesChangedEvent>(OnAutoFitAvailableRationalesChanged);
    }

    protected override void UnsubscribeFromEvents()
    {
        // Unlike subscribing, unsubscribing has no IsActive guard.
        base.UnsubscribeFromEvents();
        UnsubscribeFromEvent<AutoFitRationaleChangedEvent>(OnAutoFitRationaleChanged);
        UnsubscribeFromEvent<AutoFitSessionOpenedEvent>(OnAutoFitSessionOpened);
        UnsubscribeFromEvent<AutoFitAvailableRationalesChangedEvent>(OnAutoFitAvailableRationalesChanged);
    }

    public override string HelpId => "Help.65_Fitting_REMAutoFit_Speechmapping_0Setup";

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        // Leaving the step re-enables rationale changes, the same call made when a rationale
        // change event arrives.
        Rationales.EnableRationaleChange();
    }

    public override void ResolveProperties()
    {
        HeaderCommand.Refresh();
    }

    private void OnAutoFitRationaleChanged(AutoFitRationaleChangedEvent e)
    {
        // Events from other fitting sessions are ignored; the same session check guards all three
        // event handlers.
        if (e.FittingSessionId == ActiveFittingSessionId)
        {
            Rationales.EnableRationaleChange();
            Rationales.Refresh();
            // The warning follows the event flag, so it hides again when a later rationale change
            // does not ignore the BC exclusion. Initialize resets it to false.
            IsBcExclusionWarningVisible = e.IgnoresBcExclusion;
        }
    }

    private void OnAutoFitSessionOpened(AutoFitSessionOpenedEvent e)
    {
        if (e.FittingSessionId == ActiveFittingSessionId)
        {
            // A newly opened session gets the stored measurement method preference pushed to the
            // business layer, as Initialize also does.
            MeasurementMethods.SetMeasurementMethodInBusinessFromPreferences();
        }
    }

    private void OnAutoFitAvailableRationalesChanged(AutoFitAvailableRationalesChangedEvent e)
    {
        if (e.FittingSessionId == ActiveFittingSessionId)
        {
            Rationales.CreateItems();
        }
    }

    protected override bool? MuteInstrumentsOnStepActivation => false;
    
    /// <summary>
    /// Program manager state changes rebuild the rationale items, while the two connection
    /// callbacks below only refresh them.
    /// </summary>
    public void ProgramManagerStateChanged()
    {
        Rationales.CreateItems();
    }

    public void IsConnectingToRemChanged()
    {
        Rationales.Refresh();
    }

    public void IsConnectingToHIsChanged()
    {
        Rationales.Refresh();
    }
}
