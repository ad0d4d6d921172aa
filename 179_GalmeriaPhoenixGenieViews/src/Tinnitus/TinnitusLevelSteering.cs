/*
 * Provides an on/off toggle for the binaural Tinnitus "LevelSteeringOn" trimmer in Program1 and
 * exposes it as a tinnitus control. It follows the same pattern as MuteMicrophone, with two
 * differences. It has a fixed label key with no feature toggle, and it keeps the base class's
 * checked-state logic. Availability follows the tinnitus state of Program1 in the current session.
 * That state is read in Initialize and read again when a trimmer change in that session touches
 * the tinnitus on/off trimmer, and each read raises a change notification for IsEnabled.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.BusinessTierFacade.ChangeObserving;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.Tinnitus;

[Export(typeof(TinnitusLevelSteering), IsSingleton = false)]
public class TinnitusLevelSteering : TrimmerBasedToggleCommand, ITinnitusControl
{
    /// <summary>
    /// Resolved on first use, which happens in Initialize or OnTrimmerChanged.
    /// </summary>
    private readonly Lazy<ITinnitusSupport> tinnitusSupport;
    /// <summary>
    /// False until Initialize runs, so the control reports itself disabled before then.
    /// </summary>
    private bool isTinnitusOn;

    /// <summary>
    /// This key names the context the sorting service uses for this control's items.
    /// </summary>
    protected override string SortingContext { get; } = "Tinnitus.LevelSteeringOn";

    protected override string UndoRedoFormatKey { get; } = "String.UndoRedo.Tinnitus.LevelSteeringOn.Format(OnOff)";

    [ImportingConstructor]
    public TinnitusLevelSteering(Lazy<ITinnitusSupport> tinnitusSupport,
                                 Lazy<ITrimmerManager> trimmerManager,
                                 Lazy<IUndoRedoManager> undoRedoManager,
                                 Lazy<IProgramManager> programManager,
                                 Lazy<ISideCouplingManager> sideCouplingManager,
                                 Lazy<IEventAggregator> eventAggregator,
                                 Lazy<IFittingSupport> fittingSupport,
                                 Lazy<ISelectionSupport> selectionSupport,
                                 Lazy<ISortingService> sortingService)
        : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
    {
        this.tinnitusSupport = tinnitusSupport;
        // The label and description keys are fixed for this control.
        LabelKey = "String.Tinnitus.LevelSteeringOn.Label";
        DescriptionKey = "String.Tinnitus.LevelSteeringOn.Description";
    }
    public override void Initialize()
    {
        base.Initialize();
        // This runs after base.Initialize, and the notification that follows lets bindings re-read
        // IsEnabled.
        isTinnitusOn = tinnitusSupport.Value.IsTinnitusOn(FittingSupport.Value.SessionId, ProgramSlot.Program1);
        RaisePropertyChanged("IsEnabled", "Initialize");
    }
    protected override string OnValue
    {
        get { return "On"; }
    }
    protected override string OffValue
    {
        get { return "Off"; }
    }
       
    /// <summary>
    /// The control is enabled only when tinnitus is on and the base class also reports it enabled.
    /// </summary>
    public bool IsEnabled => isTinnitusOn && base.IsEnabled;

    public override string Path
    {
        get
        {
            // Builds a binaural instrument path in Program1 from "Tinnitus" and "LevelSteeringOn".
            return TrimmerPath.CreateBinaural(SystemPart.Instrument, ProgramSlot.Program1, UnitName, TrimmerName);
        }
    }

    protected override SideCouplingContext SideCouplingContext => SideCouplingContext.Independent;

    protected override string UnitName
    {
        get { return "Tinnitus"; }
    }
    protected override string TrimmerName
    {
        get { return "LevelSteeringOn"; }
    }

    protected override string GetValueLabelKey(string value)
    {
        // For example, the value "Off" gives "String.Tinnitus.LevelSteeringOn.Off.Label".
        return "String.Tinnitus." + TrimmerName + "." + value + ".Label";
    }

    protected override string GetId(string value)
    {
        // For example, "On" gives "LevelSteeringOn.On".
        return TrimmerName + "." + value;
    }

    protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
    {
        base.OnTrimmerChanged(eventData);
        // The base class handles the event first. Events from other fitting sessions then stop
        // here.
        if (eventData.FittingSessionId != FittingSupport.Value.SessionId)
        {
            return;
        }

        // The active program's locator name decides whether the changed path counts as the
        // tinnitus on/off trimmer.
        var configuration = ProgramManager.Value.GetActiveProgram(eventData.FittingSessionId).ToLocatorName();

        if (TinnitusTrimmerHelper.ContainsTinnitusOnOffTrimmer(eventData.TrimmerPath, configuration))
        {
            // The new state is read for Program1 regardless of which program is active.
            isTinnitusOn = tinnitusSupport.Value.IsTinnitusOn(FittingSupport.Value.SessionId, ProgramSlot.Program1);
            RaisePropertyChanged("IsEnabled", "OnTrimmerChanged");
        }
    }

    /// <summary>
    /// Each call to this delegate creates a new instance, because the export is not a singleton.
    /// </summary>
    [ImportingFactory]
    public delegate TinnitusLevelSteering Factory();
}
