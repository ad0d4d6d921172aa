/*
 * View model for the AutoFit Finish step, letting the user choose per side whether to apply the
 * automatic result, apply the manual measurement, or discard everything. The checked states of the
 * six side commands are the only UI state; on each change they are copied into fresh
 * Sideable<bool> snapshots and handed to FinishMeasurementCore, which holds the finish state for
 * the active fitting session. On step entry the checkboxes are seeded from the core's FinishState,
 * and the core may overwrite them through the RestoreLayout callback. Finish passes the final
 * snapshots to the core and then runs either the "CancelAutoFit" or the "FinishAutoFit" catalog
 * command. It also offers a print preview, an SII table command, and graph-title data for the
 * view.
 */
using System;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.GenieViews.AutoFit;
using Galmeria.Phoenix.GenieViews.FittingGraph;
using Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration;
using Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration.ReportPreview;
using static Galmeria.Phoenix.CommonUI.Support.AutoFit.AutoFitFinishExtensions;
using static Galmeria.Phoenix.GenieViews.AutoFit.AutoFitHelper;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepFinish;

[Export( typeof( AutoFitStepFinishViewModel ), IsSingleton = false )]
[System.Diagnostics.CodeAnalysis.SuppressMessage( "Naming", "CA1708:Identifiers should differ by more than case", Justification = "Needed for consistent names" )]
public class AutoFitStepFinishViewModel : AutoFitStepViewModelBase, IAutoFitFinishStepConfigurable
{
    private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;

    private readonly Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager;

    private readonly Lazy<IUsageLogger> usageLogger;

    private readonly Lazy<IPdfTaskGenerator> pdfTaskGenerator;

    /// <summary>
    /// Created once in the constructor for the session that is active at that moment; every
    /// selection and lifecycle call is routed through it.
    /// </summary>
    private readonly FinishMeasurementCore core;

    /// <summary>
    /// Built in Initialize rather than in the constructor, so RefreshAllCommands dereferences it
    /// only after Initialize has run.
    /// </summary>
    private PhoenixCommand printCommand;

    private readonly Lazy<IPreferenceManager> preferenceManager;

    private readonly Lazy<IGraphSelectorManager> graphSelectorManager;

    private readonly Lazy<ICommandCatalog> commandCatalog;

    private readonly Lazy<IAutoFitManager> autoFitManager;

    private readonly Lazy<IViewModelConfigurator<IAutoFitFinishStepConfigurable>> configurator;

    [ImportingConstructor]
    public AutoFitStepFinishViewModel(
        Lazy<IAutoFitRemProcedureProvider> remProcedureProvider,
        Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
        Lazy<IUsageLogger> usageLogger,
        Lazy<IViewModelConfigurator<IAutoFitFinishStepConfigurable>> configurator,
        Lazy<ITemporarySessionManager> temporarySessionManager,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<IMuteSupport> muteSupport,
        Lazy<IPdfTaskGenerator> pdfTaskGenerator,
        IViewModelSupport viewModelSupport,
        Lazy<IAutoFitStepNumberResolver> stepNumberResolver,
        FinishMeasurementCore.Factory finishMeasurementCoreFactory,
        Lazy<IPreferenceManager> preferenceManager,
        Lazy<IGraphSelectorManager> graphSelectorManager,
        Lazy<IAutoFitManager> autoFitManager )
        : base( temporarySessionManager, fittingSupport, selectionSupport, muteSupport, viewModelSupport, stepNumberResolver, AutoFitStep.Finish )
    {
        this.autoFitManager = autoFitManager;
        this.remProcedureProvider = remProcedureProvider;
        this.autoFitPreferenceManager = autoFitPreferenceManager;
        this.usageLogger = usageLogger;
        this.configurator = configurator;
        this.pdfTaskGenerator = pdfTaskGenerator;
        // ActiveFittingSessionId comes from the base constructor, which has already run, so the
        // core is bound to that session id for this instance's lifetime.
        core = finishMeasurementCoreFactory.Invoke( ActiveFittingSessionId );
        this.preferenceManager = preferenceManager;
        this.graphSelectorManager = graphSelectorManager;
        commandCatalog = viewModelSupport.CommandCatalog;
    }

    public IUICommand ApplyAutomaticRight { get; private set; }

    public IUICommand ApplyAutomaticLeft { get; private set; }

    public IUICommand ApplyManualRight { get; private set; }

    public IUICommand ApplyManualLeft { get; private set; }

    public IUICommand DiscardAllRight { get; private set; }

    public IUICommand DiscardAllLeft { get; private set; }

    public IUICommand Finish { get; private set; }

    public ICommand ShowSiiTableCommand { get; private set; }

    public string GraphType
    {
        get => GetBackingValue<string>();
        set => SetBackingValue( value );
    }

    public bool ShowGraphType
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue( value );
    }

    public override void Initialize()
    {
        base.Initialize();

        configurator.Value.Link( this );

        // Printing is enabled only while the AutoFit manager reports print report results for the
        // active session; this is re-evaluated each time RefreshAllCommands raises
        // CanExecuteChanged.
        printCommand = new( _ => ExecutePrintPreview(),
                            _ => autoFitManager.Value.HasAutoFitPrintReportResults( ActiveFittingSessionId ) )
        {
            Id = "AutoFitPrint"
        };
        RegisterCommand( printCommand );

        UpdateGraphTypeData();
    }

    protected override void AddCommands()
    {
        base.AddCommands();

        AddAdjustmentSelectionPane();

        Finish = new UICommand( ExecuteFinish )
        {
            Id = "Finish",
            LabelKey = "String.Common.Command.Finish.Label"
        };

        // Wraps the catalog command "OpenAutoFitSiiTable" and gates it on SupportsSiiTable, which
        // this class never sets itself.
        ShowSiiTableCommand = new UICommand( GetCommand( "OpenAutoFitSiiTable" ), () => SupportsSiiTable )
        {
            Id = "ShowSiiTable",
            LabelKey = "String.Verifit.SiiTable.Label",
            DescriptionKey = "String.Verifit.SiiTable.Description"
        };
    }

    private void AddAdjustmentSelectionPane()
    {
        // The apply-automatic and discard commands share one action that ignores which button was
        // used and pushes the complete three-way snapshot of all checkboxes to the core, so the
        // outcome depends only on the current IsChecked values.
        ApplyAutomaticRight = new UICommand( OnSelectionChanged, () => CanExecuteApplyDiscard( StrictSide.Right ) )
        {
            Id = "ApplyAutomaticRight",
            LabelKey = "String.AutoFit.Finish.ApplyAutomatic.Label"
        };

        ApplyAutomaticLeft = new UICommand( OnSelectionChanged, () => CanExecuteApplyDiscard( StrictSide.Left ) )
        {
            Id = "ApplyAutomaticLeft",
            LabelKey = "String.AutoFit.Finish.ApplyAutomatic.Label"
        };

        // Unlike the other side commands, manual selection also persists a preference, and it
        // takes a third delegate that reads HasSeparateApplyManualOption.
        ApplyManualRight = new UICommand( () => OnManualChanged( StrictSide.Right ),
                                          () => CanExecuteApplyManual( StrictSide.Right ),
                                          () => HasSeparateApplyManualOption )
        {
            Id = "ApplyManualRight",
            LabelKey = "String.AutoFit.Finish.ApplyManual.Label"
        };

        ApplyManualLeft = new UICommand( () => OnManualChanged( StrictSide.Left ),
                                         () => CanExecuteApplyManual( StrictSide.Left ),
                                         () => HasSeparateApplyManualOption )
        {
            Id = "ApplyManualLeft",
            LabelKey = "String.AutoFit.Finish.ApplyManual.Label"
        };

        DiscardAllRight = new UICommand( OnSelectionChanged, () => CanExecuteApplyDiscard( StrictSide.Right ) )
        {
            Id = "DiscardAllRight",
            LabelKey = "String.AutoFit.Finish.DiscardAll.Label"
        };

        DiscardAllLeft = new UICommand( OnSelectionChanged, () => CanExecuteApplyDiscard( StrictSide.Left ) )
        {
            Id = "DiscardAllLeft",
            LabelKey = "String.AutoFit.Finish.DiscardAll.Label"
        };
    }

    /// <summary>
    /// The core is updated first, then the new manual choice for this side is stored as a
    /// preference.
    /// </summary>
    private void OnManualChanged( StrictSide side )
    {
        OnSelectionChanged();
        UpdateManualMeasurementSelection( side );
    }

    /// <summary>
    /// Declared with params so that OnStepEnter can store both sides in a single call; Left reads
    /// ApplyManualLeft and any other side reads ApplyManualRight.
    /// </summary>
    private void UpdateManualMeasurementSelection( params StrictSide[] sides )
    {
        foreach( var side in sides )
        {
            // save the preference for next time
            autoFitPreferenceManager.Value.SetFinishStepManualMeasurementSelection( side, side == StrictSide.Left ? ApplyManualLeft.IsChecked : ApplyManualRight.IsChecked );
        }
    }

    protected override void SubscribeToEvents()
    {
        // Subscribes only while the step is active, whereas unsubscribing below is unconditional,
        // so the pair can be called on an inactive step without effect.
        if( IsActive )
        {
            base.SubscribeToEvents();
            core.SubscribeToEvents();
        }
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        core.UnsubscribeFromEvents();
    }

    private bool CanExecuteApplyDiscard( StrictSide side ) => IsActive && core.CanExecuteApplyDiscard( side );

    /// <summary>
    /// Manual apply is blocked on a side whose "discard all" is checked; for example, with
    /// DiscardAllLeft checked, ApplyManualLeft stays disabled even if the core would allow it.
    /// </summary>
    private bool CanExecuteApplyManual( StrictSide side ) => IsActive && core.CanExecuteApplyManual( side ) && !(side == StrictSide.Left ? DiscardAllLeft.IsChecked : DiscardAllRight.IsChecked);

    private void ExecuteFinish()
    {
        // The core receives the final selection before either navigation command runs.
        core.FinishAutoFit( ApplyAutomaticAsSideable, ApplyManualAsSideable );

        if( IsDiscard )
        {
            GetCommand( "CancelAutoFit" ).Execute( null );
        }
        else
        {
            GetCommand( "FinishAutoFit" ).Execute( null );
        }
    }

    /// <summary>
    /// Cancels only when both sides are discarded; discarding Left while applying automatic on
    /// Right still takes the "FinishAutoFit" path.
    /// </summary>
    private bool IsDiscard =>
        DiscardAllLeft.IsChecked && DiscardAllRight.IsChecked;

    private void OnSelectionChanged()
    {
        core.ApplyUserSelection( ApplyAutomaticAsSideable, ApplyManualAsSideable, DiscardAsSideable );
    }

    private void ExecutePrintPreview()
    {
        // A bilateral REM procedure prints the speech-mapping report; any other procedure prints
        // the AutoFit report.
        var printoutId = remProcedureProvider.Value.GetRemProcedure() == RemProcedure.Bilateral
                             ? PrintoutId.SpeechmappingReport
                             : PrintoutId.AutoFitReport;

        var parameters = new ReportPreviewParameters
        {
            GenerationTask = pdfTaskGenerator.Value.CreateGenerationTask( printoutId )
        };

        GetCommand( "OpenReportsPreviewDialog" ).Execute( parameters );

        // Records the report preview as opened from the AutoFit view.
        usageLogger.Value.DialogOpened( typeof( ReportPreviewView ).FullName, typeof( AutoFitView ).FullName );
    }

    /// <summary>
    /// The bilateral procedure maps to the speech-mapping finish help topic, and every other
    /// procedure maps to the REM AutoFit finish topic.
    /// </summary>
    public override string HelpId =>

        // please note that all views should have the same helpId if they are part of the same dialog
        remProcedureProvider.Value.GetRemProcedure() != RemProcedure.Bilateral
            ? "Help.46D_Fitting_REMAutoFit_4Finish"
            : "Help.65D_Fitting_REMAutoFit_Speechmapping_4Finish";

    public override void CleanupAfterClosing()
    {
        base.CleanupAfterClosing();

        // Closes any floating graphs identified by the current LeftGraphName and RightGraphName
        // values.
        CloseFloatingGraph( LeftGraphName, commandCatalog.Value );

        CloseFloatingGraph( RightGraphName, commandCatalog.Value );
    }

    /// <summary>
    /// Returns false instead of null, giving this step an explicit answer for muting on activation.
    /// </summary>
    protected override bool? MuteInstrumentsOnStepActivation => false;

    public override void OnStepEnter( string previousStepName )
    {
        base.OnStepEnter( previousStepName );

        // Seeds the checkboxes from the stored FinishState so the snapshots passed to OnEnter
        // reflect it; the core may then replace them through RestoreLayout.
        InitLayout();

        core.OnEnter( ApplyAutomaticAsSideable, ApplyManualAsSideable, RestoreLayout );

        // Runs after any restore so the saved manual preferences match the checkboxes as they now
        // stand.
        UpdateManualMeasurementSelection( StrictSide.Left, StrictSide.Right );

        // The checked states have just changed, so each CanExecute and the print availability must
        // be re-evaluated.
        RefreshAllCommands();
    }

    public override void OnStepExit( string targetStepName )
    {
        // A null target step means the step is being left by completing the AutoFit, not by moving
        // to another step.
        bool isSuccessCommit = targetStepName == null;
        // The core is told about the exit while the checkboxes still hold their final values,
        // before the base class handles the exit.
        core.OnLeave( isSuccessCommit, ApplyAutomaticAsSideable, ApplyManualAsSideable );

        base.OnStepExit( targetStepName );
    }

    public override void ResolveProperties()
    {
        HeaderCommand.Refresh();
    }

    /// <summary>
    /// Each read builds a new snapshot of the current checked values; it is not a live view.
    /// </summary>
    private Sideable<bool> ApplyAutomaticAsSideable => new()
    {
        Left = ApplyAutomaticLeft.IsChecked,
        Right = ApplyAutomaticRight.IsChecked
    };

    private Sideable<bool> ApplyManualAsSideable => new()
    {
        Left = ApplyManualLeft.IsChecked,
        Right = ApplyManualRight.IsChecked
    };

    private Sideable<bool> DiscardAsSideable => new()
    {
        Left = DiscardAllLeft.IsChecked,
        Right = DiscardAllRight.IsChecked
    };

    /// <summary>
    /// Each checkbox is derived from the per-side finish state through the IsAutomaticChecked,
    /// IsManualChecked and IsDiscardChecked helpers.
    /// </summary>
    private void InitLayout()
    {
        ApplyAutomaticLeft.IsChecked = core.FinishState.Left.IsAutomaticChecked();
        ApplyAutomaticRight.IsChecked = core.FinishState.Right.IsAutomaticChecked();

        ApplyManualLeft.IsChecked = core.FinishState.Left.IsManualChecked();
        ApplyManualRight.IsChecked = core.FinishState.Right.IsManualChecked();

        DiscardAllLeft.IsChecked = core.FinishState.Left.IsDiscardChecked();
        DiscardAllRight.IsChecked = core.FinishState.Right.IsDiscardChecked();
    }

    /// <summary>
    /// For each side, discard is set to the inverse of ApplyMeasurement, so exactly one of
    /// automatic and discard ends up checked while manual is set independently; for example,
    /// Left.ApplyMeasurement false gives ApplyAutomaticLeft false and DiscardAllLeft true.
    /// </summary>
    private void RestoreLayout( Sideable<CloseStatus> layoutToRestore )
    {
        ApplyAutomaticLeft.IsChecked = layoutToRestore.Left.ApplyMeasurement;
        ApplyAutomaticRight.IsChecked = layoutToRestore.Right.ApplyMeasurement;

        ApplyManualLeft.IsChecked = layoutToRestore.Left.ApplyManualMeasurement;
        ApplyManualRight.IsChecked = layoutToRestore.Right.ApplyManualMeasurement;

        DiscardAllLeft.IsChecked = !layoutToRestore.Left.ApplyMeasurement;
        DiscardAllRight.IsChecked = !layoutToRestore.Right.ApplyMeasurement;
    }

    private void RefreshAllCommands()
    {
        ApplyAutomaticRight.Refresh();
        ApplyAutomaticLeft.Refresh();
        ApplyManualRight.Refresh();
        ApplyManualLeft.Refresh();
        DiscardAllRight.Refresh();
        DiscardAllLeft.Refresh();
        // The print command is a PhoenixCommand rather than an IUICommand, so it is refreshed by
        // raising CanExecuteChanged.
        printCommand.RaiseCanExecuteChanged();
    }

    private void UpdateGraphTypeData()
    {
        var remProcedure = remProcedureProvider.Value.GetRemProcedure();
        var graphId = AutoFitGraphSelectorName.GetConfigurationId( remProcedure );

        // since we don't want the graph on the Finish page,
        // we should pretend not to use it by calling Create with showResultInGraph = false
        var factory = new AutoFitGraphConfigurationFactory( graphSelectorManager,
                                                            preferenceManager,
                                                            graphId,
                                                            AutoFitStep.Finish,
                                                            remProcedure,
                                                            isPrint: false );

        // Only the title key of the created configuration is used, as the graph label text.
        var configuration = factory.Create( null );
        GraphType = configuration.GraphTitleKey;
        // The graph type label is shown only for the bilateral procedure.
        ShowGraphType = remProcedure == RemProcedure.Bilateral;
    }

    /// <summary>
    /// Exposes the same configurator instance that Initialize linked to this view model.
    /// </summary>
    public IViewModelConfigurator Configurator => configurator.Value;

    public GraphName LeftGraphName
    {
        get => GetBackingValue<GraphName>();
        set => SetBackingValue( value );
    }

    public GraphName RightGraphName
    {
        get => GetBackingValue<GraphName>();
        set => SetBackingValue( value );
    }

    public GraphSelectorName GraphSelectorName
    {
        get => GetBackingValue<GraphSelectorName>();
        set => SetBackingValue( value );
    }

    public bool SupportsSiiTable
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue( value );
    }

    public bool HasSeparateApplyManualOption { get; set; }

    protected override void OnInstrumentSettingsRequerySuggested( InstrumentSettingsRequerySuggestedEvent eventData )
    {
        base.OnInstrumentSettingsRequerySuggested( eventData );

        // Requery events from other fitting sessions are ignored; only the active session triggers
        // a refresh.
        if( eventData.FittingSessionId == ActiveFittingSessionId )
        {
            RefreshAllCommands();
        }
    }
}
