/*
 * Backs the RECD step of the auto-fit flow by building per-ear RECD grids from stored real-ear
 * measurement data. Initialize fills LeftGrid and RightGrid from the latest data. Each
 * AutoFitConnectedEvent received while subscribed rebuilds the separate by-module grids from data
 * for the selected module. Both paths share the single recdCore created in the constructor.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.AutoFit;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.Office;
using RecdCore = Galmeria.Phoenix.CommonUI.Support.AutoFit.RecdCore;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepRecd;

[Export(typeof(AutoFitStepRecdViewModel), IsSingleton = false)]
public class AutoFitStepRecdViewModel : AutoFitStepViewModelBase
{
    /// <summary>
    /// Created once per view model instance from the factory; both data lookups in this class go
    /// through it.
    /// </summary>
    private readonly RecdCore recdCore;
    public AutoFitRecd RightGrid { get; private set; }
    public AutoFitRecd LeftGrid { get; private set; }
    /// <summary>
    /// These by-module grids stay null until the first AutoFitConnectedEvent arrives, while the
    /// plain grids are set in Initialize.
    /// </summary>
    public AutoFitRecd RightGridByModuleId { get; private set; }
    public AutoFitRecd LeftGridByModuleId { get; private set; }

    [ImportingConstructor]
    public AutoFitStepRecdViewModel(Lazy<ITemporarySessionManager> temporarySessionManager,
                                    Lazy<IFittingSupport> fittingSupport,
                                    Lazy<ISelectionSupport> selectionSupport,
                                    Lazy<IMuteSupport> muteSupport,
                                    IViewModelSupport viewModelSupport,
                                    Lazy<IRecdCoreFactory> recdCoreFactory,
                                    Lazy<IAutoFitStepNumberResolver> stepNumberResolver)
        : base(temporarySessionManager, fittingSupport, selectionSupport, muteSupport, viewModelSupport, stepNumberResolver, AutoFitStep.Recd)
    {
        this.recdCore = recdCoreFactory.Value.Create();
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        SubscribeToEvent<AutoFitConnectedEvent>(OnAutoFitRemConnected);
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        UnsubscribeFromEvent<AutoFitConnectedEvent>(OnAutoFitRemConnected);
    }

    /// <summary>
    /// Overrides the base setting with an explicit false rather than leaving it null.
    /// </summary>
    protected override bool? MuteInstrumentsOnStepActivation => false;

    public override void Initialize()
    {
        base.Initialize();

        // Runs after base.Initialize, so the base state is set up first. Null data or a missing
        // ear still yields grids, because the null-conditional chain passes a null RECD value to
        // AutoFitRecd.
        var latestRemData = recdCore.GetLatestRemData();
        InitializeRecdData(latestRemData);
    }

    public override void ResolveProperties()
    {
        HeaderCommand.Refresh();
    }

    public override string HelpId => "Help.65D_Fitting_REMAutoFit_Speechmapping_5RECD";

    /// <summary>
    /// The standalone condition is evaluated against the active session each time it is read, so
    /// each event handling sees the current value.
    /// </summary>
    private bool IsStandalone => EvaluateCondition("IsStandalone", ActiveFittingSessionId);

    private void OnAutoFitRemConnected(AutoFitConnectedEvent e)
    {
        var latestRemData = recdCore.GetLatestRemDataBySelectedModule(IsStandalone);
        InitializeRecdDataByModuleId(latestRemData);
    }

    private void InitializeRecdData(Sideable<OfficeRealEarMeasurement> latestRemData)
    {
        // ToArray gives each grid its own copy of the frequency list, so the two sides never share
        // one array.
        LeftGrid = new AutoFitRecd(AudiologicalConstants.Frequencies.ToArray(), latestRemData?.Left?.RECD);
        RightGrid = new AutoFitRecd(AudiologicalConstants.Frequencies.ToArray(), latestRemData?.Right?.RECD);
    }

    private void InitializeRecdDataByModuleId(Sideable<OfficeRealEarMeasurement> latestRemData)
    {
        LeftGridByModuleId = new AutoFitRecd(AudiologicalConstants.Frequencies.ToArray(), latestRemData?.Left?.RECD);
        RightGridByModuleId = new AutoFitRecd(AudiologicalConstants.Frequencies.ToArray(), latestRemData?.Right?.RECD);
    }
}
