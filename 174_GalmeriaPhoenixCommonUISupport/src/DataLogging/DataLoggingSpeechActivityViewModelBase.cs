/*
 * Builds the data for a stacked speech-activity graph from logged memory sessions. UpdateCurves
 * gathers deduplicated sessions when consent is given and turns each real category into four
 * points, one per session slot. The "Empty" category gets a single placeholder point, and all
 * points go into one StackedCurve with tooltips. After each rebuild it refreshes the category-axis
 * labels, the Y-axis range and the session legends so they stay in step with the points. Derived
 * classes supply categories, sessions, consent, text formats and Y headroom, while selection and
 * requery events trigger rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using MemoryDataManager = Galmeria.Phoenix.BusinessLogic.MemoryDataManager; // the namespace the sessions are named by

namespace Galmeria.Phoenix.CommonUI.Support.DataLogging;

public abstract class DataLoggingSpeechActivityViewModelBase : DataLoggingBase, IContentAware
{
    /// <summary>
    /// Resolved only when a date is formatted, in GetDateAsFormattedString.
    /// </summary>
    private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;

    private readonly IViewModelSupport viewModelSupport;

    /// <summary>
    /// Largest Y among the plotted points; reset at the start of each UpdateCurves and read by
    /// UpdateYAxisMaximum, which replaces zero with 10.
    /// </summary>
    private double highestValue;

    /// <summary>
    /// Holds at most one StackedCurve; UpdateMouseOverProperty reads element 0 as that curve.
    /// </summary>
    private readonly UICollection<Curve> curves = new UICollection<Curve>();

    /// <summary>
    /// The rest of the class compares against the literal "Empty" rather than this constant; that
    /// category gets one zero point and a blank axis label.
    /// </summary>
    protected const string EmptyCategory = "Empty";

    /// <summary>
    /// Starts with an empty handler so raising it never needs a null check.
    /// </summary>
    public event EventHandler IsEnabledChanged = delegate
    {
    };

    public GraphAxisData XAxis { get; } = new GraphAxisData();

    public GraphAxisData YAxis { get; } = new GraphAxisData();

    protected DataLoggingSpeechActivityViewModelBase(Lazy<IQueryHipcModel> queryHipcModel, Lazy<ISelectionSupport> selectionSupport, Lazy<IDisplayDateTimeProvider> displayDateTimeProvider, IViewModelSupport viewModelSupport)
        : base(queryHipcModel, selectionSupport, viewModelSupport)
    {
        this.displayDateTimeProvider = displayDateTimeProvider;
        this.viewModelSupport = viewModelSupport;
    }

    public virtual bool ShowIconsAboveGraph => true;

    public UICollection<Curve> Curves => curves;

    public bool IsEnabled => true;

    protected abstract string[] GetCategories();

    protected abstract MemoryDataManager.MemorySession[] GetAllAvailableSessions();

    protected abstract string GraphValueDescriptionFormatKey(string category);

    /// <summary>
    /// Added on top of the rounded-up maximum in UpdateYAxisMaximum.
    /// </summary>
    protected abstract double YAxisExcessValue { get; }

    protected override string GetDateAsFormattedString(DateTime dateTime)
    {
        return displayDateTimeProvider.Value.ToShortDateString(dateTime, false);
    }

    protected override void UpdateCurves()
    {
        // Reset first so the maximum reflects only this rebuild; LegendsData is refilled from the
        // same sessions below.
        highestValue = 0.0;
        LegendsData.Clear();
        MemoryDataManager.MemorySession[] sessions = Array.Empty<MemoryDataManager.MemorySession>();
        // Only an explicit true loads sessions; false or null leave the array empty, so the curve
        // is cleared here and again in the else branch below.
        if (IsConversationActivityConsentGiven == true)
        {
            sessions = FilterForDuplicates(GetAllAvailableSessions());
        }
        else
        {
            curves.Reset(Array.Empty<Curve>());
        }
        if (sessions != null && sessions.Any())
        {
            List<Curve> curveList = new List<Curve>();
            foreach (MemoryDataManager.MemorySession legendSession in sessions)
            {
                // Every filtered session gets a legend entry, including any past the fourth, which
                // get no point.
                LegendsData.Add((legendSession.SessionId, legendSession.StartDate, legendSession.EndDate));
            }
            List<(GraphPoint, ExtendedHierarchicalUIData)> dataMarkers = new List<(GraphPoint, ExtendedHierarchicalUIData)>();
            string[] categories = GetCategories();
            foreach (string category in categories)
            {
                int latestSessionId = (sessions.Any() ? sessions.Last().SessionId : (-1));
                // With categories A, Empty, B this yields 4 + 1 + 4 = 9 markers, matching the nine
                // labels built by UpdateCategoryAxisLabels.
                int pointCount = ((category != "Empty") ? 4 : 1);
                for (int j = 0; j < pointCount; j++)
                {
                    // With fewer than four sessions the remaining slots get a null session, giving
                    // a zero point and an empty tooltip.
                    MemoryDataManager.MemorySession session = ((j < sessions.Length) ? sessions[j] : null);
                    GraphPoint graphPoint = CreateGraphPoints(session, category);
                    double value = graphPoint.Y;
                    highestValue = ((!(value > highestValue)) ? highestValue : value);
                    int sessionNumber = j + 1;
                    // sessionNumber is 1-based and serves as both the tooltip key and the label
                    // number passed to GetLabelItems.
                    var tooltip = CreateToolTip(session, sessionNumber, latestSessionId, category, value);
                    var extendedHierarchicalUIData = GetLabelItems(new[] { graphPoint }, new[] { sessionNumber }, tooltip).Single();
                    dataMarkers.Add((graphPoint, extendedHierarchicalUIData));
                }
            }
            // All categories share one stacked curve, and Data keeps the marker order that the
            // mouse-over index relies on.
            curveList.Add(new StackedCurve(dataMarkers.Select(x => x.Item1), null, null)
            {
                CurveType = "SpeechActivity",
                Data = dataMarkers.Select(x => x.Item2).ToArray(),
                Command = new UICommand<int?>(UpdateMouseOverProperty)
                {
                    Id = "IsMouseOverCommand"
                }
            });
            curves.Reset(curveList);
        }
        else
        {
            curves.Reset(Array.Empty<Curve>());
        }
        // These run in both branches, so an empty graph still gets axis labels, a default range
        // and legends built from the cleared LegendsData.
        UpdateCategoryAxisLabels();
        UpdateYAxisMaximum();
        UpdateSessionLegends();
    }

    /// <summary>
    /// Each point has X = 0, leaving placement on the categorical axis to point order, with Y
    /// rounded to whole units and MarkerName set to the category. A null session yields Y = 0
    /// through the null-conditional chain.
    /// </summary>
    private static GraphPoint CreateGraphPoints(MemoryDataManager.MemorySession session, string speechEnvironment)
    {
        switch (speechEnvironment)
        {
            case "SimpleSpeech":
                {
                    double simpleEnv = ValidateSpeechValueBasedOnEnvironmentThreshold(session?.ConversationTracking?.SimpleEnv, session?.ConversationTracking?.SimpleSpeechEnv);
                    return new GraphPoint(0.0, RoundValue(simpleEnv))
                    {
                        MarkerName = speechEnvironment
                    };
                }
            case "ModerateSpeech":
                {
                    double moderateEnv = ValidateSpeechValueBasedOnEnvironmentThreshold(session?.ConversationTracking?.ModerateEnv, session?.ConversationTracking?.ModerateSpeechEnv);
                    return new GraphPoint(0.0, RoundValue(moderateEnv))
                    {
                        MarkerName = speechEnvironment
                    };
                }
            case "ComplexSpeech":
                {
                    double complexEnv = ValidateSpeechValueBasedOnEnvironmentThreshold(session?.ConversationTracking?.ComplexEnv, session?.ConversationTracking?.ComplexSpeechEnv);
                    return new GraphPoint(0.0, RoundValue(complexEnv))
                    {
                        MarkerName = speechEnvironment
                    };
                }
            // Sums the full-speech values of the three environments, each gated by its own
            // environment value. For example, simple 0.6/12.4, moderate 0.3/5 and complex 0.5/2.5
            // give 12.4 + 0 + 2.5 = 14.9, which rounds to 15.
            case "TotalSpeech":
                {
                    double simpleSpeech = ValidateSpeechValueBasedOnEnvironmentThreshold(session?.ConversationTracking?.SimpleEnv, session?.ConversationTracking?.SimpleSpeechFull);
                    double moderateSpeech = ValidateSpeechValueBasedOnEnvironmentThreshold(session?.ConversationTracking?.ModerateEnv, session?.ConversationTracking?.ModerateSpeechFull);
                    double complexSpeech = ValidateSpeechValueBasedOnEnvironmentThreshold(session?.ConversationTracking?.ComplexEnv, session?.ConversationTracking?.ComplexSpeechFull);
                    var totalSpeech = simpleSpeech + moderateSpeech + complexSpeech;
                    return new GraphPoint(0.0, RoundValue(totalSpeech))
                    {
                        MarkerName = speechEnvironment
                    };
                }
            case "Empty":
                return new GraphPoint(0, 0)
                {
                    MarkerName = speechEnvironment
                };
            default:
                return null;
        }

        // A speech value counts only when both values exist and the environment value is at least
        // 0.5, so 0.49 with speech 30 yields 0.
        static double ValidateSpeechValueBasedOnEnvironmentThreshold(double? environmentValue, double? speechValue)
        {
            if (environmentValue.HasValue && speechValue.HasValue && environmentValue.Value >= 0.5)
            {
                return speechValue.Value;
            }
            return 0.0;
        }

        static double RoundValue(double? value)
        {
            // Midpoints round away from zero, so 2.5 becomes 3 rather than 2.
            return value.HasValue ? Math.Round(value.Value, MidpointRounding.AwayFromZero) : 0.0;
        }
    }

    private void OnLoggingDataRequerySuggested(DataLoggingRequerySuggestedEvent e)
    {
        // Both event handlers rebuild the curves only while conversation tracking tools are
        // available.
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

    /// <summary>
    /// The same handler delegates are removed in UnsubscribeFromEvents, so the two methods must
    /// stay paired.
    /// </summary>
    protected override void SubscribeToEvents()
    {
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

    /// <summary>
    /// Returns a map keyed by the 1-based session number, holding a header item and a
    /// value-description item. Labels are set through delegates, so the date string and localized
    /// format are evaluated when the label is resolved, not here. The captured value is the already
    /// rounded Y.
    /// </summary>
    private Dictionary<int, UIDataItem[]> CreateToolTip(MemoryDataManager.MemorySession memorySession, int sessionNumber, int latestSessionId, string category, double value)
    {
        var result = new Dictionary<int, UIDataItem[]>();
        // A null session or the "Empty" category yields an empty map.
        if (memorySession == null || category == "Empty")
        {
            return result;
        }

        var session = memorySession.SessionId;

        UIDataItem headerItem = new UIDataItem
        {
            Id = "Header"
        };

        // The last argument is true when this session's id equals that of the last filtered
        // session.
        headerItem.SetResourceLabelDelegate(() => GetDatesAsString(memorySession.StartDate, memorySession.EndDate, session == latestSessionId));

        UIDataItem descriptionItem = new UIDataItem
        {
            Id = "DescriptionOfValue"
        };

        descriptionItem.SetResourceLabelDelegate(() => string.Format(GraphValueDescriptionFormatKey(category).GetString(), value));
        result.Add(sessionNumber, new UIDataItem[2] { headerItem, descriptionItem });
        return result;
    }

    public abstract bool HasContentToShow { get; }

    protected abstract bool? IsConversationActivityConsentGiven { get; }

    /// <summary>
    /// Must yield one label per marker, in the same order as UpdateCurves builds them. That means a
    /// blank label for "Empty" and labels 1 to 4 for every other category, always four even when
    /// fewer sessions exist.
    /// </summary>
    protected void UpdateCategoryAxisLabels()
    {
        List<Tuple<string>> values = new List<Tuple<string>>();
        string categoryAxisValueFormat = GetLocalizedString(XAxisLabelFormatKey);
        string[] categories = GetCategories();
        foreach (string category in categories)
        {
            if (category == "Empty")
            {
                values.Add(new Tuple<string>(string.Empty));
                continue;
            }
            for (int j = 1; j <= 4; j++)
            {
                values.Add(new Tuple<string>(FormatCategoryAxisLabel(categoryAxisValueFormat, j)));
            }
        }

        XAxis.LabelsSource = values;
    }

    protected virtual string FormatCategoryAxisLabel(string categoryAxisValueFormat, int sessionNumber)
    {
        return string.Format(categoryAxisValueFormat, sessionNumber);
    }

    protected override void UpdateAxis()
    {
        // Recomputes the maximum from the current highestValue before the remaining axis settings
        // are applied.
        UpdateYAxisMaximum();
        YAxis.Minimum = -0.0001;
        YAxis.AxisType = AxisType.Logarithmic;
        YAxis.ShowAxis = true;
        YAxis.LabelKey = YAxisTitleKey;
        YAxis.LabelKeyFormatString = YAxisLabelFormatKey;
        XAxis.AxisType = AxisType.Categorical;
        XAxis.ShowAxis = true;
        XAxis.LabelKeyMemberPath = "Item1";
    }

    /// <summary>
    /// Rounds the maximum up to a multiple of a step that grows with the data (2 below 20, 5 from
    /// 20, 10 from 50), then adds YAxisExcessValue. For example, 23 gives step 5 and ceil(4.6) = 5,
    /// so 25 plus the excess; no data gives 10 with step 2.
    /// </summary>
    private void UpdateYAxisMaximum()
    {
        if (highestValue == 0.0)
        {
            // Stored in the field, so it stays 10 until the next UpdateCurves.
            highestValue = 10.0;
        }

        double step = 2.0;
        if (highestValue >= 50.0)
        {
            step = 10.0;
        }
        else if (highestValue >= 20.0)
        {
            step = 5.0;
        }

        YAxis.Maximum = (int)Math.Ceiling(highestValue / step) * step + YAxisExcessValue;
        YAxis.MinorStep = step;
        YAxis.MajorStep = step;
    }

    /// <summary>
    /// A null index highlights every marker. Otherwise all markers are cleared, then the marker at
    /// the index and those 5 and 10 positions before and after it are highlighted, within bounds.
    /// For index 6 with 14 markers that is 1, 6 and 11. A step of 5 lands on the same session slot
    /// across categories when each four-point category is followed by one "Empty" point.
    /// </summary>
    private void UpdateMouseOverProperty(int? curveIndex)
    {
        if (!ShowIconsAboveGraph)
        {
            return;
        }

        // Takes Curves[0] as the single StackedCurve built in UpdateCurves.
        ExtendedHierarchicalUIData[] data = ((StackedCurve)Curves[0]).Data;
        if (curveIndex.HasValue)
        {
            data.ForEach(delegate (ExtendedHierarchicalUIData x)
            {
                x.IsHighlighted = false;
            });
            var current = curveIndex.Value;
            var second = curveIndex.Value;

            // Three passes reach offsets 0, 5 and 10 in each direction; once an index leaves the
            // range, that direction stops stepping.
            for (var i = 0; i < 3; i++)
            {
                if (current >= 0 && current < data.Length)
                {
                    HighlightColumn(data, current);
                    current -= 5;
                }
                if (second >= 0 && second < data.Length)
                {
                    HighlightColumn(data, second);
                    second += 5;
                }
            }
        }
        else
        {
            data.ForEach(delegate (ExtendedHierarchicalUIData x)
            {
                x.IsHighlighted = true;
            });
        }
    }

    private static void HighlightColumn(ExtendedHierarchicalUIData[] data, int index)
    {
        {
            data[index].IsHighlighted = true;
        }
    }
}
