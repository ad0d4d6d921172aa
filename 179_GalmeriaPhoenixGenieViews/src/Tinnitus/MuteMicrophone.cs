/*
 * Provides an on/off toggle for the binaural Tinnitus "MuteMicrophone" trimmer in Program1 and
 * exposes it as a tinnitus control. The control is usable only while tinnitus is on for Program1
 * of the current fitting session. It reads that state in Initialize and reads it again when a
 * trimmer change in the same session touches the tinnitus on/off trimmer. Each read raises a
 * change notification for IsEnabled so bindings pick up the new value. Item ids, label keys and
 * the checked state are all built from TrimmerName plus the "On" or "Off" value.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.BusinessTierFacade.ChangeObserving;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.Tinnitus;

[Export(typeof(MuteMicrophone), IsSingleton = false)]
public class MuteMicrophone : TrimmerBasedToggleCommand, ITinnitusControl
{
    /// <summary>
    /// Resolved on first use, which happens in Initialize or OnTrimmerChanged and not in the
    /// constructor.
    /// </summary>
    private readonly Lazy<ITinnitusSupport> tinnitusSupport;
    /// <summary>
    /// Cached tinnitus state. It stays false until Initialize runs, so IsEnabled is false before
    /// then.
    /// </summary>
    private bool isTinnitusOn;

    [ImportingConstructor]
    public MuteMicrophone(Lazy<ITinnitusSupport> tinnitusSupport,
                          Lazy<ITrimmerManager> trimmerManager,
                          Lazy<IUndoRedoManager> undoRedoManager,
                          Lazy<IProgramManager> programManager,
                          Lazy<ISideCouplingManager> sideCouplingManager,
                          Lazy<IEventAggregator> eventAggregator,
                          Lazy<IFittingSupport> fittingSupport,
                          Lazy<ISelectionSupport> selectionSupport,
                          Lazy<ISortingService> sortingService,
                          Lazy<IQueryFeatureTogglesConfiguration> featureToggle)
        : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
    {
        this.tinnitusSupport = tinnitusSupport;
        // The feature toggle is read once at construction. Turning the toggle on later does not
        // change the label of an existing instance.
        LabelKey = featureToggle.Value.IsEnabled(FeatureName.Zentatra) ? "String.ZENTATRA.Tinnitus.MuteMicrophone.Label" : "String.Tinnitus.MuteMicrophone.Label";
        DescriptionKey = "String.Tinnitus.MuteMicrophone.Description";
    }

    public override void Initialize()
    {
        base.Initialize();
        // This runs after base.Initialize. The property-change notification that follows makes
        // bindings re-read IsEnabled.
        isTinnitusOn = tinnitusSupport.Value.IsTinnitusOn(FittingSupport.Value.SessionId, ProgramSlot.Program1);
        RaisePropertyChanged("IsEnabled", "Initialize");
    }

    protected override void RefreshIsChecked()
    {
        // The command shows as checked when the selected item's id equals "MuteMicrophone.Off".
        // With no selection the left side is null and never matches, so the command is unchecked.
        ToggleCommand.IsChecked = (SelectedItem?.Id == GetId(OffValue));
        ToggleCommand.Refresh();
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
    /// The command is enabled only when tinnitus is on and the base class also reports it enabled.
    /// </summary>
    public bool IsEnabled => isTinnitusOn && base.IsEnabled;
    public override string Path
    {
        get
        {
            // Builds a binaural instrument path in Program1 from UnitName "Tinnitus" and
            // TrimmerName "MuteMicrophone".
            return TrimmerPath.CreateBinaural(SystemPart.Instrument, ProgramSlot.Program1, UnitName, TrimmerName);
        }
    }

    protected override SideCouplingContext SideCouplingContext => SideCouplingContext.Independent;

    protected override string SortingContext { get; } = "Tinnitus.MuteMicrophone";

    protected override string UnitName
    {
        get { return "Tinnitus"; }
    }
    protected override string TrimmerName
    {
        get { return "MuteMicrophone"; }
    }

    protected override string UndoRedoFormatKey { get; } = "String.UndoRedo.Tinnitus.MuteMicrophone.Format(OnOff)";

    protected override string GetValueLabelKey(string value)
    {
        // For example, the value "On" gives "String.Tinnitus.MuteMicrophone.On.Label".
        return "String.Tinnitus." + TrimmerName + "." + value + ".Label";
    }

    protected override string GetId(string value)
    {
        // For example, "Off" gives "MuteMicrophone.Off", which is the id that RefreshIsChecked
        // compares against.
        return TrimmerName + "." + value;
    }

    protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
    {
        // The base class handles every event first. After that, events from other fitting sessions
        // are ignored.
        base.OnTrimmerChanged(eventData);
        if (eventData.FittingSessionId != FittingSupport.Value.SessionId)
        {
            return;
        }

        // The locator name of the active program tells the helper whether the changed path is the
        // tinnitus on/off trimmer for that configuration.
        var configuration = ProgramManager.Value.GetActiveProgram(eventData.FittingSessionId).ToLocatorName();

        if (TinnitusTrimmerHelper.ContainsTinnitusOnOffTrimmer(eventData.TrimmerPath, configuration))
        {
            // The new state is always read for Program1, whichever program is active.
            isTinnitusOn = tinnitusSupport.Value.IsTinnitusOn(FittingSupport.Value.SessionId, ProgramSlot.Program1);
            RaisePropertyChanged("IsEnabled", "OnTrimmerChanged");
        }
    }
    /// <summary>
    /// Because the export is not a singleton, each call to this delegate gives a new instance.
    /// </summary>
    [ImportingFactory]
    public delegate MuteMicrophone Factory();
}
