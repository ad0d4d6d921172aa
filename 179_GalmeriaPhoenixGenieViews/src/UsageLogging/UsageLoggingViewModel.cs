/*
 * Builds the usage logging tab. It reads each side's logging session from the data logging manager
 * and turns the program, time and accessories distributions into value lists that line up with
 * fixed, sorted label ids. It shows these as one graph curve per side, plus formatted on-time,
 * wearing-time and accessories-time summaries. Initialize sorts the labels, creates the summary
 * items and the usage type selector, sets up the axes and then loads and shows the data; the
 * update methods dereference UsageTime, AccessoriesTime and UsageTypes, so Initialize must run
 * first. Choosing a usage type redraws the axes and data, while the data logging events reload the
 * data.
 */
namespace Galmeria.Phoenix.GenieViews.UsageLogging;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

/// <summary>
/// View model for data logging view.
/// </summary>
[Export(typeof(UsageLoggingViewModel), IsSingleton = false)]
public class UsageLoggingViewModel : PhoenixViewModelBase, IContentAware
{
    /// <summary>
    /// Sorting contexts passed to the sorting service. The same context is used for a category's
    /// labels and for its data points, so both are ordered by the same rule.
    /// </summary>
    private const string ProgramUsageSortingContext = "DataLogging.UsageLogging.ProgramUsage";
    private const string TimeUsageSortingContext = "DataLogging.UsageLogging.TimeUsage";
    private const string AccessoriesUsageSortingContext = "DataLogging.UsageLogging.AccessoriesUsage";

    // Any time below the MinimumLoggingTime should be displayed as nothing. MinimumLoggingTime = 1 minute = 60 seconds = 60/3600 hours= 0.01666666666666666666666666666667 rounded to 0.016.
    private const double MinimumLoggingTimeInHours = 0.016;

    /// <summary>
    /// Data logging manager service.
    /// </summary>
    private readonly Lazy<IDataLoggingManager> dataLoggingManager;

    /// <summary>
    /// Sorting service.
    /// </summary>
    private readonly Lazy<ISortingService> sortingService;

    /// <summary>
    /// Fitting support service.
    /// </summary>
    private readonly Lazy<IFittingSupport> fittingSupport;

    /// <summary>
    /// Trimmer manager service.
    /// </summary>
    private readonly Lazy<ITrimmerManager> trimmerManager;

    /// <summary>
    /// The logging data model.
    /// </summary>
    private readonly ObservableSideable<UsageLoggingSideData> loggingData = new ObservableSideable<UsageLoggingSideData>();

    /// <summary>
    /// The program usage labels.
    /// </summary>
    private IEnumerable<Tuple<string>> programUsageLabels = new List<Tuple<string>>
        {
            new Tuple<string>("Program1Id"),
            new Tuple<string>("Program2Id"),
            new Tuple<string>("Program3Id"),
            new Tuple<string>("Program4Id")
        };

    /// <summary>
    /// The time usage labels.
    /// </summary>
    private IEnumerable<Tuple<string>> timeUsageLabels = new List<Tuple<string>>
        {
            new Tuple<string>("Less05Hrs"),
            new Tuple<string>("From05To2Hrs"),
            new Tuple<string>("From2To4Hrs"),
            new Tuple<string>("From4To8Hrs"),
            new Tuple<string>("From8To12Hrs"),
            new Tuple<string>("From12To20Hrs"),
            new Tuple<string>("MoreThan20Hrs")
        };

    /// <summary>
    /// The accessories usage labels.
    /// </summary>
    private IEnumerable<Tuple<string>> accessoriesUsageLabels = new List<Tuple<string>>
        {
            new Tuple<string>("IPhoneId"),
            new Tuple<string>("TVBoxId")
        };

    /// <summary>
    /// Backing field for IsEnabled; it starts true.
    /// </summary>
    private bool isEnabled = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="UsageLoggingViewModel"/> class.
    /// </summary>
    /// <param name="dataLoggingManager">The data logging manager service.</param>
    /// <param name="sortingService">The sorting service.</param>
    /// <param name="fittingSupport">The fitting support service.</param>
    /// <param name="trimmerManager">The trimmer manager service.</param>
    /// <param name="viewModelSupport">The view model support.</param>
    [ImportingConstructor]
    public UsageLoggingViewModel(
                            Lazy<IDataLoggingManager> dataLoggingManager,
                            Lazy<ISortingService> sortingService,
                            Lazy<IFittingSupport> fittingSupport,
                            Lazy<ITrimmerManager> trimmerManager,
                            IViewModelSupport viewModelSupport)
        : base(viewModelSupport)
    {
        // The services are held as Lazy and are only resolved through Value, first in Initialize.
        this.dataLoggingManager = dataLoggingManager;
        this.sortingService = sortingService;
        this.fittingSupport = fittingSupport;
        this.trimmerManager = trimmerManager;
        // The curve collections and axes are created here, not in Initialize, because
        // InitializeAxes and UpdateCurves change or reset these existing instances rather than
        // replacing them.
        RightCurves = new UICollection<Curve>();
        LeftCurves = new UICollection<Curve>();
        XAxis = new GraphAxisData();
        YAxis = new GraphAxisData();
    }

    /// <summary>
    /// Initialize the usage logging tab.
    /// </summary>
    public override void Initialize()
    {
        // Clears the manager's session data before base initialization, so the first LoadData
        // starts from a fresh session set; CleanupAfterClosing clears it again.
        this.dataLoggingManager.Value.ClearSessionsData();
        base.Initialize();
        // Each label list is replaced by its sorted form. The Item1 ids also serve as the keys
        // matched against DataPoint.Id in GetMergedValues, so the graph values follow this sorted
        // order.
        this.programUsageLabels = this.sortingService.Value.Sort(ProgramUsageSortingContext, this.programUsageLabels.ToArray(), tuple => tuple.Item1);
        this.timeUsageLabels = this.sortingService.Value.Sort(TimeUsageSortingContext, this.timeUsageLabels.ToArray(), tuple => tuple.Item1);
        // A wearing-time summary is only created when the manager reports the wearing time counter
        // tool among its available tools.
        var hasWearingTimeCounter = this.dataLoggingManager.Value.GetAvailableTools().Contains(DataLoggingConstants.WearingTimeCounterAvailableId);

        // Add accessories labels
        if (this.trimmerManager.Value.QueryTrimmerPaths(this.fittingSupport.Value.SessionId, TrimmerPath.Create(SystemPart.Classic, null, "AuxDetection", "AutoPhoneProgram")).Any())
        {
            ((List<Tuple<string>>)this.accessoriesUsageLabels).Add(new Tuple<string>("AutoPhoneId"));
        }

        // Each summary is a per-side pair of header-keyed items. UpdateSummaries later fills their
        // Label and Description and dereferences UsageTime and AccessoriesTime with "!", so these
        // must exist before InitializeData runs.
        this.UsageTime = new ObservableSideable<HeaderedUIDataItem>
        {
            Left = new HeaderedUIDataItem { HeaderKey = "String.DataLoggingSummary.UsageLogging.OnTime.Label" },
            Right = new HeaderedUIDataItem { HeaderKey = "String.DataLoggingSummary.UsageLogging.OnTime.Label" }
        };

        // WearingTime stays null without the counter tool; UpdateSummaries checks for null and
        // then skips the wearing-time strings for both sides.
        this.WearingTime = hasWearingTimeCounter
            ? new ObservableSideable<HeaderedUIDataItem>
            {
                Left = new HeaderedUIDataItem { HeaderKey = "String.DataLoggingSummary.UsageLogging.WearingTime.Label" },
                Right = new HeaderedUIDataItem { HeaderKey = "String.DataLoggingSummary.UsageLogging.WearingTime.Label" }
            }
            : null;

        this.AccessoriesTime = new ObservableSideable<HeaderedUIDataItem>
        {
            Left = new HeaderedUIDataItem { HeaderKey = "String.DataLoggingSummary.UsageLogging.Accessories.Label" },
            Right = new HeaderedUIDataItem { HeaderKey = "String.DataLoggingSummary.UsageLogging.Accessories.Label" },
        };

        // The selector offers one entry per UsageLoggingType. Each entry's command calls
        // ApplyNewSelection with that value, and its text key is built from the type name, e.g.
        // "String.UsageLogging.UsageType.Programs".
        this.UsageTypes = new EnumHierarchicalUIData<UsageLoggingType>(
            this.sortingService,
            setup => new UICommand(() => this.ApplyNewSelection(setup)),
            null,
            usageLoggingType => $"String.UsageLogging.UsageType.{usageLoggingType}",
            null,
            _ => null);

        // The accessories labels are sorted only here, after the optional "AutoPhoneId" label has
        // been added above, so that label takes part in the ordering.
        this.accessoriesUsageLabels = this.sortingService.Value.Sort(AccessoriesUsageSortingContext, this.accessoriesUsageLabels.ToArray(), tuple => tuple.Item1);

        // InitializeData reads UsageTypes.SelectedValue, the summary items and the axes, so it has
        // to come last.
        this.InitializeAxes();
        this.InitializeData();
    }

    /// <summary>
    /// After base cleanup, the session data is cleared and InstrumentLoggingDataReadyEvent is
    /// published with the active fitting session id.
    /// </summary>
    public override void CleanupAfterClosing()
    {
        base.CleanupAfterClosing();
        this.dataLoggingManager.Value.ClearSessionsData();
        PublishEvent(new InstrumentLoggingDataReadyEvent { FittingSessionId = this.ActiveFittingSessionId });
    }

    /// <summary>
    /// Subscribe to events after initialization of view model instance.
    /// </summary>
    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        // A selection change reloads and redraws the data without touching the axes. A requery
        // runs the full InitializeData, which also refreshes the axes.
        SubscribeToEvent<DataLoggingSelectionChangedEvent>(this.OnDataLoggingSelectionChanged);
        SubscribeToEvent<DataLoggingRequerySuggestedEvent>(this.OnLoggingDataRequerySuggested);
    }

    /// <summary>
    /// Unsubscribe from events before cleanup of view model instance.
    /// </summary>
    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        UnsubscribeFromEvent<DataLoggingSelectionChangedEvent>(this.OnDataLoggingSelectionChanged);
        UnsubscribeFromEvent<DataLoggingRequerySuggestedEvent>(this.OnLoggingDataRequerySuggested);
    }

    /// <summary>
    /// Help topic id this view exposes.
    /// </summary>
    public override string HelpId => "Help.70B_Fitting_DataLogging_Usage";

    /// <summary>
    /// The tab reports content only when the manager lists the "UsageTabId" tool.
    /// </summary>
    public bool HasContentToShow => this.dataLoggingManager.Value.GetAvailableTools().Contains("UsageTabId");

    public bool IsEnabled
    {
        get => this.isEnabled;
        protected set
        {
            // PropertyChanged and IsEnabledChanged are raised only when the value actually
            // changes; setting the same value again does nothing.
            if (this.isEnabled != value)
            {
                this.isEnabled = value;
                this.RaisePropertyChanged(nameof(this.IsEnabled), nameof(this.IsEnabled));
                this.IsEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public event EventHandler? IsEnabledChanged;

    /// <summary>
    /// Get the usage logging types.
    /// </summary>
    public EnumHierarchicalUIData<UsageLoggingType> UsageTypes { get; set; }

    /// <summary>
    /// These flags come from the manager configuration in LoadData. HasSession is true when either
    /// side has a configuration.
    /// </summary>
    public bool HasLeftSessions
    {
        get => this.GetBackingValue<bool>(nameof(this.HasLeftSessions));
        set => this.SetBackingValue(value, nameof(this.HasLeftSessions));
    }

    public bool HasRightSessions
    {
        get => this.GetBackingValue<bool>(nameof(this.HasRightSessions));
        set => this.SetBackingValue(value, nameof(this.HasRightSessions));
    }

    public bool HasSession
    {
        get => this.GetBackingValue<bool>(nameof(this.HasSession));
        set => this.SetBackingValue(value, nameof(this.HasSession));
    }

    [ZENTATRAObsolete]
    public HeaderedUIDataItem? RightWearingTime
    {
        get => this.GetBackingValue<HeaderedUIDataItem?>(nameof(this.RightWearingTime));
        set => this.SetBackingValue(value, nameof(this.RightWearingTime));
    }

    [ZENTATRAObsolete]
    public HeaderedUIDataItem? LeftWearingTime
    {
        get => this.GetBackingValue<HeaderedUIDataItem?>(nameof(this.LeftWearingTime));
        set => this.SetBackingValue(value, nameof(this.LeftWearingTime));
    }

    [ZENTATRAObsolete]
    public HeaderedUIDataItem? RightUsageTime
    {
        get => this.GetBackingValue<HeaderedUIDataItem?>(nameof(this.RightUsageTime));
        set => this.SetBackingValue(value, nameof(this.RightUsageTime));
    }

    [ZENTATRAObsolete]
    public HeaderedUIDataItem? LeftUsageTime
    {
        get => this.GetBackingValue<HeaderedUIDataItem?>(nameof(this.LeftUsageTime));
        set => this.SetBackingValue(value, nameof(this.LeftUsageTime));
    }

    /// <summary>
    /// Per-side on-time summary, filled by UpdateSummaries from the Programs entry of the logging
    /// data.
    /// </summary>
    public ObservableSideable<HeaderedUIDataItem>? UsageTime
    {
        get => this.GetBackingValue<ObservableSideable<HeaderedUIDataItem>?>(nameof(this.UsageTime));
        set => this.SetBackingValue(value, nameof(this.UsageTime));
    }

    /// <summary>
    /// Null when the wearing time counter tool is missing; otherwise it holds the per-side average
    /// wear time.
    /// </summary>
    public ObservableSideable<HeaderedUIDataItem>? WearingTime
    {
        get => this.GetBackingValue<ObservableSideable<HeaderedUIDataItem>?>(nameof(this.WearingTime));
        set => this.SetBackingValue(value, nameof(this.WearingTime));
    }

    public ObservableSideable<HeaderedUIDataItem>? AccessoriesTime
    {
        get => this.GetBackingValue<ObservableSideable<HeaderedUIDataItem>?>(nameof(this.AccessoriesTime));
        set => this.SetBackingValue(value, nameof(this.AccessoriesTime));
    }

    public UICollection<Curve> RightCurves
    {
        get => this.GetBackingValue<UICollection<Curve>>(nameof(this.RightCurves));
        private set => this.SetBackingValue(value, nameof(this.RightCurves));
    }

    public UICollection<Curve> LeftCurves
    {
        get => this.GetBackingValue<UICollection<Curve>>(nameof(this.LeftCurves));
        private set => this.SetBackingValue(value, nameof(this.LeftCurves));
    }

    public GraphAxisData XAxis
    {
        get => this.GetBackingValue<GraphAxisData>(nameof(this.XAxis));
        private set => this.SetBackingValue(value, nameof(this.XAxis));
    }

    public GraphAxisData YAxis
    {
        get => this.GetBackingValue<GraphAxisData>(nameof(this.YAxis));
        private set => this.SetBackingValue(value, nameof(this.YAxis));
    }

    /// <summary>
    /// Reload the labels and summaries (on active language changed).
    /// </summary>
    [LanguageChangeAware]
    private void LanguageChanged()
    {
        // On a language change, the x-axis labels and the legacy and summary strings are rebuilt.
        // Curves and values do not depend on the language, so they are left alone.
        this.UpdateUsageLabels();
        this.UpdateAxesLabels();
        this.UpdateSummaries();
    }

    private void InitializeAxes()
    {
        // The x axis is a category axis whose label key comes from each label tuple's Item1. The y
        // axis is a percentage scale from 0 to 110 with steps of 25, and GetToolTip converts y
        // back to hours by that percentage.
        this.XAxis.AxisType = AxisType.Category;
        this.XAxis.LabelKeyMemberPath = nameof(Tuple<string>.Item1);

        this.YAxis.AxisType = AxisType.Numeric;
        this.YAxis.LabelKey = "String.Common.Graph.Axis.Percent";
        this.YAxis.Minimum = 0;
        this.YAxis.Maximum = 110;
        this.YAxis.MajorStep = 25;
    }

    private void ApplyNewSelection(UsageLoggingType usageLoggingType)
    {
        // The selection is stored first, because UpdateAxes and UpdateData both read
        // SelectedValue.
        this.UsageTypes.SelectedValue = usageLoggingType;
        this.UpdateAxes();
        this.UpdateData();
    }

    private void LoadData()
    {
        // Get all the sessions
        var configuration = this.dataLoggingManager.Value.GetConfiguration();
        // A side's session id falls back to 0 when that side has no configuration.
        this.HasRightSessions = configuration.Right is not null;
        this.HasLeftSessions = configuration.Left is not null;
        this.HasSession = this.HasLeftSessions || this.HasRightSessions;
        var sessions = this.dataLoggingManager.Value.GetSessions(new Sideable<int>
        {
            Left = configuration.Value(StrictSide.Left)?.SessionId ?? 0,
            Right = configuration.Value(StrictSide.Right)?.SessionId ?? 0
        });

        // Every side is reset to null first. A side with no session then stays null, and
        // UpdateCurves and UpdateSummaries check for null instead of showing the previous load's
        // data.
        this.loggingData.Sides.ToList().ForEach(side => this.loggingData[side] = null!);

        sessions.StrictSides().ForEach(side =>
        {
            var usageLogging = sessions.Value(side).Usage;
            var usageLoggingData = new UsageLoggingSideData();

            // Each distribution is merged against its label list, so its values follow the label
            // order and have one entry per label.
            var programUsageDataPoints = this.sortingService.Value.Sort(ProgramUsageSortingContext, usageLogging.ProgramUseDistribution, point => point.Id);
            usageLoggingData.ProgramUsage.Values = GetMergedValues(this.programUsageLabels, programUsageDataPoints);
            // Programs and Time both carry the same average program usage and wear times, so
            // either entry gives the same summary values.
            usageLoggingData.ProgramUsage.UsageTime = usageLogging.AverageProgramUsageTime;
            usageLoggingData.ProgramUsage.WearingTime = usageLogging.AverageWearTime;

            var timeUsageDataPoints = this.sortingService.Value.Sort(TimeUsageSortingContext, usageLogging.TimeUseDistribution, point => point.Id);
            usageLoggingData.TimeUsage.Values = GetMergedValues(this.timeUsageLabels, timeUsageDataPoints);
            usageLoggingData.TimeUsage.UsageTime = usageLogging.AverageProgramUsageTime;
            usageLoggingData.TimeUsage.WearingTime = usageLogging.AverageWearTime;

            var accessoriesUsageDataPoints = this.sortingService.Value.Sort(AccessoriesUsageSortingContext, usageLogging.AccessoriesUseDistribution, point => point.Id);
            usageLoggingData.AccessoriesUsage.Values = GetMergedValues(this.accessoriesUsageLabels, accessoriesUsageDataPoints);
            usageLoggingData.AccessoriesUsage.UsageTime = usageLogging.AverageAccessoriesUsageTime;
            // Accessories have no wearing time; only their own average usage time is kept.
            usageLoggingData.AccessoriesUsage.WearingTime = null;

            this.loggingData[side] = usageLoggingData;
        });
    }

    private static IEnumerable<double> GetMergedValues(IEnumerable<Tuple<string>> labels, IEnumerable<DataPoint> usageDistribution)
    {
        // Each label gets the value of the single data point with a matching Id, or 0 when none
        // matches or the distribution is null. For example, labels [Program1Id, Program2Id] and
        // points [{Program2Id, 40}] give [0, 40]. Two points with the same Id make SingleOrDefault
        // throw.
        return labels.Select(label => usageDistribution?.SingleOrDefault(point => point.Id == label.Item1)?.Value ?? 0);
    }

    /// <summary>
    /// Update the axes for the current usage logging selection.
    /// </summary>
    private void UpdateAxes()
    {
        // Each usage type has its own x-axis label set and per-label key format; the "{0}" is
        // filled per label. Only the Time axis gets an axis title, and its key depends on the
        // GenieNexGen feature toggle. Any other selected value leaves the axis unchanged.
        switch (this.UsageTypes.SelectedValue)
        {
            case UsageLoggingType.Programs:
                this.XAxis.LabelKey = null;
                this.XAxis.LabelsSource = this.programUsageLabels;
                this.XAxis.LabelKeyFormatString = "String.UsageLogging.XAxisLabel.Programs.{0}";
                break;
            case UsageLoggingType.Time:
                this.XAxis.LabelKey = IsFeatureEnabled(FeatureName.GenieNexGen)
                                      ? "String.ZENTATRA.UsageLogging.Graph.Axis.Hours"
                                      : "String.UsageLogging.Graph.Axis.Hours";
                this.XAxis.LabelsSource = this.timeUsageLabels;
                this.XAxis.LabelKeyFormatString = "String.UsageLogging.XAxisLabel.Time.{0}";
                break;
            case UsageLoggingType.Accessories:
                this.XAxis.LabelKey = null;
                this.XAxis.LabelsSource = this.accessoriesUsageLabels;
                this.XAxis.LabelKeyFormatString = "String.UsageLogging.XAxisLabel.Accessories.{0}";
                break;
        }
    }

    private void UpdateAxesLabels()
    {
        // Get the correct label set based on the selected filter.
        switch (this.UsageTypes.SelectedValue)
        {
            case UsageLoggingType.Programs:
                // ToArray gives the axis a new array instance, not the same sequence object it
                // already holds.
                this.XAxis.LabelsSource = this.programUsageLabels.ToArray();
                break;
            case UsageLoggingType.Time:
                this.XAxis.LabelsSource = this.timeUsageLabels.ToArray();
                break;
            case UsageLoggingType.Accessories:
                this.XAxis.LabelsSource = this.accessoriesUsageLabels.ToArray();
                break;
        }
    }

    private void UpdateData()
    {
        // The curves come first, then the legacy per-side labels, then the summary items. All
        // three read the current selection and loggingData.
        this.UpdateCurves();
        this.UpdateUsageLabels();
        this.UpdateSummaries();
    }

    /// <summary>
    /// Update the curves.
    /// </summary>
    private void UpdateCurves()
    {
        var curves = new Sideable<Curve>();
        // Sides without logging data are skipped, so their entry in curves stays unassigned.
        this.loggingData.Sides.ForEach(side =>
        {
            if (this.loggingData[side] is null)
            {
                return;
            }

            // The selected type's values become the points, and its average usage time feeds the
            // tooltip. The Time type gets no tooltip, as HasToolTips shows.
            var curve = this.GetCurve(
                this.loggingData[side][this.UsageTypes.SelectedValue].Values,
                this.loggingData[side][this.UsageTypes.SelectedValue].UsageTime,
                side,
                HasToolTips(this.UsageTypes.SelectedValue));

            curves.Assign(side, curve);
        });

        // Each side's collection is reset to a one-element array with that side's curve.
        this.RightCurves.Reset(new[] { curves.Right });
        this.LeftCurves.Reset(new[] { curves.Left });
    }

    /// <summary>
    /// Update the labels.
    /// </summary>
    [ZENTATRAObsolete]
    private void UpdateUsageLabels()
    {
        // Get the UsageTime from the active sessions.
        var hasRightWearingTimeCounter = this.dataLoggingManager.Value.GetAvailableTools().Contains(DataLoggingConstants.WearingTimeCounterAvailableId);
        // The wearing header stays empty unless the counter tool is available. The same
        // availability check governs both sides.
        var wearingTimeLabel = string.Empty;

        if (hasRightWearingTimeCounter)
        {
            wearingTimeLabel = this.GetLocalizedString("String.DataLoggingSummary.UsageLogging.WearingTime.Label");
        }

        // With Accessories selected, the on-time header is empty and no wearing-time item is
        // created for either side.
        var usageTimeLabel = this.UsageTypes.SelectedValue == UsageLoggingType.Accessories ? string.Empty
                                                                                           : this.GetLocalizedString("String.DataLoggingSummary.UsageLogging.OnTime.Label");
        // Both legacy items are cleared first, so a side with no logging data ends up with null
        // items.
        this.LeftUsageTime = null;
        this.LeftWearingTime = null;
        if (this.loggingData.ToSideable.HasSide(StrictSide.Left))
        {
            this.LeftUsageTime = new HeaderedUIDataItem
            {
                Header = usageTimeLabel,
                Label = this.GetUsageTimeString(this.loggingData[StrictSide.Left][this.UsageTypes.SelectedValue].UsageTime)
            };

            if (this.UsageTypes.SelectedValue != UsageLoggingType.Accessories && hasRightWearingTimeCounter)
            {
                this.LeftWearingTime = new HeaderedUIDataItem
                {
                    Header = wearingTimeLabel,
                    Label = this.GetUsageTimeString(this.loggingData[StrictSide.Left][this.UsageTypes.SelectedValue].WearingTime)
                };
            }
        }

        this.RightUsageTime = null;
        this.RightWearingTime = null;
        if (this.loggingData.ToSideable.HasSide(StrictSide.Right))
        {
            this.RightUsageTime = new HeaderedUIDataItem
            {
                Header = usageTimeLabel,
                Label = this.GetUsageTimeString(this.loggingData[StrictSide.Right][this.UsageTypes.SelectedValue].UsageTime)
            };

            if (this.UsageTypes.SelectedValue != UsageLoggingType.Accessories && hasRightWearingTimeCounter)
            {
                this.RightWearingTime = new HeaderedUIDataItem
                {
                    Header = wearingTimeLabel,
                    Label = this.GetUsageTimeString(this.loggingData[StrictSide.Right][this.UsageTypes.SelectedValue].WearingTime)
                };
            }
        }
    }

    /// <summary>
    /// Update summaries.
    /// </summary>
    private void UpdateSummaries()
    {
        // The configuration and sessions are fetched again here; the summary values themselves
        // come only from loggingData.
        var configuration = this.dataLoggingManager.Value.GetConfiguration();
        var sessions = this.dataLoggingManager.Value.GetSessions(new Sideable<int>
        {
            Left = configuration.Value(StrictSide.Left)?.SessionId ?? 0,
            Right = configuration.Value(StrictSide.Right)?.SessionId ?? 0
        });

        // The accessories usage time is written to its own AccessoriesTime item for each side.
        foreach (var side in this.loggingData.Sides)
        {
            // A side with null logging data yields a null time, which clears that side's label in
            // SetUsageTimeStrings.
            var programUsageTime = this.loggingData[side]?[UsageLoggingType.Programs].UsageTime;
            this.SetUsageTimeStrings(this.UsageTime![side], programUsageTime);

            if (this.WearingTime is not null)
            {
                var timeUsageWearingTime = this.loggingData[side]?[UsageLoggingType.Time].WearingTime;
                this.SetUsageTimeStrings(this.WearingTime[side], timeUsageWearingTime);
            }

            var accessoriesUsageTime = this.loggingData[side]?[UsageLoggingType.Accessories].UsageTime;
            this.SetUsageTimeStrings(this.AccessoriesTime![side], accessoriesUsageTime);
        }
    }

    private void SetUsageTimeStrings(UIDataItem dataItem, double? usageTime)
    {
        // Null times, and times under the minimum (about one minute), clear the Label and return
        // early. The Description is left as it was.
        if (usageTime == null || usageTime < MinimumLoggingTimeInHours)
        {
            dataItem.Label = null;
            return;
        }

        // Hours and Minutes are the TimeSpan components. For example, 2.25 h gives 2 and 15, so
        // the hours-and-minutes format is used; 0.5 h gives 0 and 30, so only minutes; 3.0 h gives
        // 3 and 0, so only hours.
        var time = TimeSpan.FromHours(usageTime.Value);
        var hours = time.Hours;
        var minutes = time.Minutes;
        // When both components are 0, for example 0.016 h = 57.6 s, no branch runs and the Label
        // keeps its earlier text.
        if (hours > 0 && minutes > 0)
        {
            dataItem.Label = string.Format(CultureInfo.CurrentCulture, this.GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.HoursAndMinutes.Format(Hours.Minutes)"), hours.ToString(CultureInfo.CurrentCulture), minutes.ToString(CultureInfo.CurrentCulture));
            dataItem.Description = string.Format(CultureInfo.CurrentCulture, this.GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.HoursAndMinutes.Description"));
        }
        else if (hours == 0 && minutes > 0)
        {
            dataItem.Label = string.Format(CultureInfo.CurrentCulture, this.GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.OnlyMinutes.Format(Minutes)"), minutes.ToString(CultureInfo.CurrentCulture));
            dataItem.Description = string.Format(CultureInfo.CurrentCulture, this.GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.OnlyMinutes.Description"));
        }
        else if (hours > 0 && minutes == 0)
        {
            dataItem.Label = string.Format(CultureInfo.CurrentCulture, this.GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.OnlyHours.Format(Hours)"), hours.ToString(CultureInfo.CurrentCulture));
            dataItem.Description = string.Format(CultureInfo.CurrentCulture, this.GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.OnlyHours.Description"));
        }
    }

    /// <summary>
    /// Get the curve for the current values.
    /// </summary>
    /// <param name="values">The values.</param>
    /// <param name="usageTime">The usage time.</param>
    /// <param name="side">The side.</param>
    /// <param name="showToolTips">The flag defining whether to show tool tips</param>
    /// <returns>The curve.</returns>
    private Curve? GetCurve(IEnumerable<double> values, double? usageTime, StrictSide side, bool showToolTips = true)
    {
        // A null value list gives no curve at all, rather than an empty one.
        if (values is null)
        {
            return null;
        }

        // Create the tool tip
        var toolTip = showToolTips ? this.GetToolTip(usageTime) : null;

        // Every point is built with x 0 and the logged value as y; the tooltip function is passed
        // alongside the points.
        return new Curve(
            values.Select(value => new GraphPoint(x: 0, y: value))
                  .ToArray(),
            toolTip)
        {
            CurveType = "UsageLogging",
            Side = side
        };
    }

    private string? GetUsageTimeString(double? usageTime)
    {
        if (usageTime is null)
        {
            return string.Empty;
        }

        var time = TimeSpan.FromHours(usageTime.Value);
        var hours = time.Hours;
        var minutes = time.Minutes;
        // With zero minutes only the hour format is used, even for zero hours; for example, 1.0 h
        // gives "1" in the hour format and 1.5 h gives 1 and 30.
        if (minutes == 0)
        {
            return string.Format(CultureInfo.CurrentCulture, this.GetLocalizedString("String.UsageLogging.Time.Format(Hours)"), hours.ToString(CultureInfo.CurrentCulture));
        }

        return string.Format(CultureInfo.CurrentCulture, this.GetLocalizedString("String.UsageLogging.Time.Format(Hours.Minutes)"), hours.ToString(CultureInfo.CurrentCulture), minutes.ToString(CultureInfo.CurrentCulture));
    }

    private Func<System.Windows.Point, string?> GetToolTip(double? usageTime)
    {
        // The tooltip closure captures the average usage time. It has no text when that time is
        // null.
        return point =>
        {
            if (usageTime is null)
            {
                return null;
            }

            // The point's y is read as a percentage of the average usage time; for example, y 25
            // with an 8-hour average gives 2 hours.
            var hours = point.Y * usageTime / 100;
            return this.GetUsageTimeString(hours);
        };
    }

    /// <summary>
    /// On observable data logging synchronised.
    /// </summary>
    /// <param name="args">Data logging selection notification arguments.</param>
    private void OnDataLoggingSelectionChanged(DataLoggingSelectionChangedEvent args)
    {
        // Load the data from the manager.
        this.LoadData();
        // The selection is unchanged, so UpdateAxes is not needed here.
        this.UpdateData();
    }

    /// <summary>
    /// Event handler for reloading data logging data.
    /// </summary>
    /// <param name="e">Data logging ready for load event.</param>
    private void OnLoggingDataRequerySuggested(DataLoggingRequerySuggestedEvent e)
    {
        this.InitializeData();
    }

    /// <summary>
    /// LoadData has to run before UpdateData, because the curves and summaries read loggingData,
    /// which LoadData fills.
    /// </summary>
    private void InitializeData()
    {
        // Setup the data.
        this.LoadData();
        this.UpdateAxes();
        this.UpdateData();
    }

    private static bool HasToolTips(UsageLoggingType usageType)
    {
        // Only the Time distribution is shown without tooltips; Programs and Accessories curves
        // get them.
        if (usageType == UsageLoggingType.Time)
        {
            return false;
        }

        return true;
    }
}
