/*
 * Builds a stacked bar chart that compares data-logging sessions by how their
 * conversation-tracking values split across simple, moderate and complex environments. Selection
 * and requery events call UpdateCurves, which turns each session into three rounded points,
 * regroups them into one stacked curve per environment across four fixed slots, and fills
 * LegendsData. UpdateDataLabels then turns LegendsData into legend items and four x-axis labels.
 * Tooltips compare each session with the one before it, and subclasses supply the sessions and the
 * Y-axis maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.DataLogging;

public abstract class DataLoggingEnvironmentsViewModelBase : DataLoggingBase, IContentAware
{
    /// <summary>
    /// Resolved only when a date is first formatted, through GetDateAsFormattedString.
    /// </summary>
    private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;

    /// <summary>
    /// Exposed through Curves and replaced as a whole by Reset on each UpdateCurves run.
    /// </summary>
    private readonly UICollection<Curve> curves = new UICollection<Curve>();

    public GraphAxisData XAxis { get; } = new GraphAxisData();

    public GraphAxisData YAxis { get; } = new GraphAxisData();

    /// <summary>
    /// Starts with an empty handler, so it can be invoked without a null check.
    /// </summary>
    public event EventHandler? IsEnabledChanged = delegate { };

    protected DataLoggingEnvironmentsViewModelBase(Lazy<IQueryHipcModel> queryHipcModel, Lazy<ISelectionSupport> selectionSupport, Lazy<IDisplayDateTimeProvider> displayDateTimeProvider, IViewModelSupport viewModelSupport)
        : base(queryHipcModel, selectionSupport, viewModelSupport)
    {
        this.displayDateTimeProvider = displayDateTimeProvider;
    }

    public UICollection<Curve> Curves => curves;

    /// <summary>
    /// Fixed at true, so IsEnabledChanged has no state change to report.
    /// </summary>
    public bool IsEnabled => true;

    public abstract bool HasContentToShow { get; }

    /// <summary>
    /// Used as the upper bound of the Y axis in UpdateAxis.
    /// </summary>
    protected abstract double GraphMaxValue { get; }

    protected override string GetDateAsFormattedString(DateTime dateTime)
    {
        return displayDateTimeProvider.Value.ToShortDateString(dateTime, false);
    }

    protected override void UpdateAxis()
    {
        // The minimum sits just below zero rather than at zero, and gridlines fall every 20 units
        // up to GraphMaxValue.
        YAxis.Minimum = -0.0001;
        YAxis.Maximum = GraphMaxValue;
        YAxis.AxisType = AxisType.Linear;
        YAxis.ShowAxis = true;
        YAxis.MinorStep = 20.0;
        YAxis.MajorStep = 20.0;
        YAxis.LabelKey = YAxisTitleKey;
        YAxis.LabelKeyFormatString = YAxisLabelFormatKey;

        XAxis.AxisType = AxisType.Categorical;
        XAxis.ShowAxis = true;
        // "Item1" binds each category label to the Tuple<string> entries that UpdateDataLabels
        // puts in LabelsSource.
        XAxis.LabelKeyMemberPath = "Item1";
    }

    protected override void UpdateCurves()
    {
        LegendsData.Clear();
        MemorySession[] allAvailableSessions = FilterForDuplicates(GetAllAvailableSessions());
        // With no sessions, only the labels are refreshed: the legend ends up empty and the axis
        // still shows four slots.
        if (!allAvailableSessions.Any())
        {
            UpdateDataLabels();
            return;
        }

        var graphPoints = (from session in allAvailableSessions
                           select CreateGraphPoints(session)).ToArray();
        var stackedCurves = new List<Curve>();
        // Each session yields the same three markers, so the first session's count (3) sets how
        // many stacked curves are built.
        var countOfGraphPoints = graphPoints[0]?.Count ?? 0;

        var toolTips = CreateToolTipsForEachSession(allAvailableSessions);

        for (var i = 0; i < countOfGraphPoints; i++)
        {
            var graphPoint = graphPoints[0][i];
            var markerName = graphPoint.MarkerName;
            // The chart always has four slots. Sessions fill them in order, only the first four
            // sessions are drawn, and missing slots get zero-height points.
            var slotPoints = new GraphPoint[4];
            for (var j = 0; j < slotPoints.Length; j++)
            {
                if (j < graphPoints.Length)
                {
                    var points = graphPoints[j];
                    // Single finds the point with this marker; CreateGraphPoints makes exactly one
                    // point per marker, so the lookup matches once.
                    slotPoints[j] = points.Single((GraphPoint pointInSession) => pointInSession.MarkerName == markerName);
                }
                else
                {
                    slotPoints[j] = new GraphPoint(0.0, 0.0)
                    {
                        MarkerName = markerName
                    };
                }
            }

            // One curve per environment. For example, the "Moderate" curve holds the moderate
            // share of session 1 in slot 1, session 2 in slot 2, and so on.
            var stackCurve = new StackedCurve(slotPoints)
            {
                CurveType = markerName,
                Data = GetLabelItems(slotPoints, allAvailableSessions.Select(ms => ms.SessionId).ToArray(), toolTips).ToArray()
            };
            stackedCurves.Add(stackCurve);
        }

        // The order of LegendsData matches the slot order, which UpdateDataLabels relies on when
        // pairing legends with slots.
        foreach (MemorySession memorySession in allAvailableSessions)
        {
            LegendsData.Add((
                memorySession.SessionId,
                memorySession.StartDate,
                memorySession.EndDate
            ));
        }

        curves.Reset(stackedCurves);
        UpdateDataLabels();
    }

    protected void UpdateDataLabels()
    {
        Legends.Items.Clear();
        var xAxisLabels = new List<Tuple<string>>();
        // The last entry counts as the latest session, and -1 means none.
        // CreateLegendLabelForSession receives it so it can set that session apart.
        var latestSessionId = LegendsData.Any() ? LegendsData.Last().Item1 : -1;
        var xAxisLabelFormat = GetLocalizedString(XAxisLabelFormatKey);
        // Always four x labels, formatted with the 1-based slot number. Legend items with ids
        // "ID_1" and up are added only for slots that have a session.
        for (var xLabelValue = 0; xLabelValue < 4; xLabelValue++)
        {
            var value = xLabelValue + 1;
            xAxisLabels.Add(new Tuple<string>(string.Format(xAxisLabelFormat, value)));
            if (xLabelValue < LegendsData.Count)
            {
                var (sessionId, startDate, endDate) = LegendsData[xLabelValue];

                var legendLabel = CreateLegendLabelForSession((sessionId, startDate, endDate), latestSessionId, value);

                Legends.Items.Add(new UIDataItem
                {
                    Id     = $"ID_{value}",
                    Label  = legendLabel
                });
            }
        }

        XAxis.LabelsSource = xAxisLabels;
    }

    private double Round(double value)
    {
        // Rounds halves away from zero, so 2.5 becomes 3 and -2.5 becomes -3, unlike the default
        // banker's rounding, which gives 2.
        return Math.Round(value, MidpointRounding.AwayFromZero);
    }

    private static List<GraphPoint> CreateGraphPoints(MemorySession session)
    {
        // Passes the three shares with a target of 100 and zero digits, and reads the results back
        // by index in the same Simple, Moderate, Complex order. A missing ConversationTracking
        // gives nulls here.
        var roundedShares = ExactRounding(new List<double?>
        {
            session.ConversationTracking?.SimpleEnv,
            session.ConversationTracking?.ModerateEnv,
            session.ConversationTracking?.ComplexEnv
        }, 100.0, 0);
        return new List<GraphPoint>
        {
            new GraphPoint(0.0, roundedShares[0])
            {
                // These marker names must stay in step with the tooltip ids and the lookup in
                // UpdateCurves.
                MarkerName = "Simple"
            },
            new GraphPoint(0.0, roundedShares[1])
            {
                MarkerName = "Moderate"
            },
            new GraphPoint(0.0, roundedShares[2])
            {
                MarkerName = "Complex"
            }
        };
    }

    private void OnLoggingDataRequerySuggested(DataLoggingRequerySuggestedEvent e)
    {
        // Recomputes only when conversation-tracking tools are available; otherwise the current
        // curves stay as they are.
        if (IsConversationTrackingToolsAvailable())
        {
            UpdateCurves();
        }
    }

    private void OnDataLoggingSelectionChanged(DataLoggingSelectionChangedEvent args)
    {
        if (IsConversationTrackingToolsAvailable())
        {
            UpdateCurves();
        }
    }

    protected override void SubscribeToEvents()
    {
        // Each subscription here needs a matching unsubscription in UnsubscribeFromEvents, or the
        // handlers keep firing after unsubscribe.
        base.SubscribeToEvents();
        SubscribeToEvent<DataLoggingSelectionChangedEvent>(OnDataLoggingSelectionChanged);
        SubscribeToEvent<DataLoggingRequerySuggestedEvent>(OnLoggingDataRequerySuggested);
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        UnsubscribeFromEvent<DataLoggingSelectionChangedEvent>(OnDataLoggingSelectionChanged);
        UnsubscribeFromEvent<DataLoggingRequerySuggestedEvent>(OnLoggingDataRequerySuggested);
    }

    protected abstract MemorySession[] GetAllAvailableSessions();

    /// <summary>
    /// Returns a dictionary of generated tooltip data for each session.
    /// The key of the dictionary is the sessionId and the value is the UIDataItem[] of tooltip data.
    /// First datalogging session will not have any comparison in the tooltip.
    /// The second datalogging session will compare itself to the first session and
    /// the third datalogging session will compare itself to the second session, etc.
    /// </summary>
    /// <param name="memorySessions"> List of data logging sessions</param>
    private Dictionary<int, UIDataItem[]> CreateToolTipsForEachSession(MemorySession[] memorySessions)

    {
        var dict = new Dictionary<int, UIDataItem[]>();
        // Last() throws on an empty array; UpdateCurves calls this only after checking that
        // sessions exist.
        MemorySession prevSession = null!;
        var latestSessionId = memorySessions.Last().SessionId;

        foreach (var memorySession in memorySessions)
        {
            var sessionId = memorySession.SessionId;

            var header = new UIDataItem { Id = "Header" };
            // The label is computed when it is needed, and the foreach variable is captured per
            // session. The flag marks whether this header belongs to the latest session.
            header.SetResourceLabelDelegate(() => GetDatesAsString(memorySession.StartDate, memorySession.EndDate, sessionId == latestSessionId));

            if (prevSession != null)
            {
                // Both values are rounded before subtracting, and a missing value counts as 0. For
                // example, 42.5 against a previous 40.4 gives 43 - 40 = 3.
                var simpleDifference = Round(memorySession.ConversationTracking?.SimpleEnv ?? 0) - Round(prevSession.ConversationTracking?.SimpleEnv ?? 0);
                var moderateDifference = Round(memorySession.ConversationTracking?.ModerateEnv ?? 0) - Round(prevSession.ConversationTracking?.ModerateEnv ?? 0);
                var complexDifference = Round(memorySession.ConversationTracking?.ComplexEnv ?? 0) - Round(prevSession.ConversationTracking?.ComplexEnv ?? 0);

                var complex = new UIDataItem { Id = "Complex" };
                complex.SetResourceDelegates(() => LegendComplexLabelKey.GetString(), () => string.Format(GraphBarValueFormatKey.GetString(), complexDifference));

                var moderate = new UIDataItem { Id = "Moderate" };
                moderate.SetResourceDelegates(() => LegendModerateLabelKey.GetString(), () => string.Format(GraphBarValueFormatKey.GetString(), moderateDifference));

                var simple = new UIDataItem { Id = "Simple" };
                simple.SetResourceDelegates(() => LegendSimpleLabelKey.GetString(), () => string.Format(GraphBarValueFormatKey.GetString(), simpleDifference));

                // Dictionary.Add throws if two sessions share a SessionId. Tooltip rows run in the
                // order complex, moderate, simple after the header.
                dict.Add(sessionId, new[] { header, complex, moderate, simple });
            }
            else
            {
                dict.Add(sessionId, new[] { header });
            }
            // Each later session is compared with the one directly before it in array order.
            prevSession = memorySession;
        }
        return dict;
    }
}
