/*
 * Abstract base for data-logging chart view models that fills legend, tool-description and
 * session-label data from resource keys supplied by subclasses. Initialize does this only when the
 * selected instrument's generation major is 6 or higher. It builds the session-legend header, the
 * tool description and the three complexity legends, then calls the subclass hooks UpdateCurves
 * and UpdateAxis in that order. Subclasses fill LegendsData and call UpdateSessionLegends to get
 * per-session labels. Helpers dedupe sessions with identical dates, keep the last four, build
 * chart label items and round values so they add up to a fixed total.
 */
namespace Galmeria.Phoenix.CommonUI.Support.DataLogging
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Phoenix.ApplicationService.UsageLoggingServiceInterface;
    using Phoenix.BusinessLogic.MemoryDataManager;
    using Syrora.MpConfig;

    public abstract class DataLoggingBase : PhoenixViewModelBase, IDataLoggingUsageLogging
    {
        /// <summary>
        /// Upper bound on how many sessions GetMostRecentMemorySessions returns.
        /// </summary>
        private const int MaximumSessionHistory = 4;

        private readonly Lazy<IQueryHipcModel> queryHipcModel;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Null until ConfigureUsageLoggingViewName is called; returned by Name.
        /// </summary>
        private string toolName;

        /// <summary>
        /// The lazy dependencies are stored unresolved; selectionSupport is first resolved inside
        /// IsConversationTrackingToolsAvailable.
        /// </summary>
        protected DataLoggingBase(Lazy<IQueryHipcModel> queryHipcModel, Lazy<ISelectionSupport> selectionSupport, IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
            this.queryHipcModel = queryHipcModel;
            this.selectionSupport = selectionSupport;
        }

        public abstract string YAxisLabelFormatKey { get; }

        public abstract string XAxisLabelFormatKey { get; }

        public abstract string YAxisTitleKey { get; }

        public abstract string LegendComplexLabelKey { get; }

        public abstract string LegendComplexDescriptionKey { get; }

        public abstract string LegendModerateLabelKey { get; }

        public abstract string LegendModerateDescriptionKey { get; }

        public abstract string LegendSimpleLabelKey { get; }

        public abstract string LegendSimpleDescriptionKey { get; }

        public abstract string ToolLabelKey { get; }

        public abstract string ToolDescriptionKey { get; }

        public abstract string DateToFromFormatKey { get; }

        public abstract string SessionAndDateFormatKey { get; }

        public abstract string TodayKey { get; }

        public virtual string SessionLegendHeaderKey => "String.DataLogging.SessionLegend.Header";

        public abstract string GraphBarValueFormatKey { get; }

        public HierarchicalUIData Legends { get; set; }

        public UIDataItem LegendComplex { get; set; }

        public UIDataItem LegendModerate { get; set; }

        public UIDataItem LegendSimple { get; set; }

        public UIDataItem ToolDescription { get; private set; }

        /// <summary>
        /// Filled by subclasses in display order; UpdateSessionLegends treats the last entry's
        /// SessionNumber as the latest session and numbers labels by position, not by
        /// SessionNumber.
        /// </summary>
        protected readonly List<(int SessionNumber, DateTime StartDate, DateTime EndDate)> LegendsData = new List<(int SessionNumber, DateTime StartDate, DateTime EndDate)>();

        public override void Initialize()
        {
            base.Initialize();
            // When this is false, nothing below runs and Legends stays null, so
            // UpdateSessionLegends can only work once this check has passed.
            if (this.IsConversationTrackingToolsAvailable())
            {
                // Legends is created before the subclass hooks run, so UpdateCurves and UpdateAxis
                // find it set.
                this.Legends = new HierarchicalUIData
                {
                    LabelKey = this.SessionLegendHeaderKey,
                };

                this.UpdateToolDescription();

                this.UpdateLegends();

                this.UpdateCurves();

                this.UpdateAxis();
            }
        }

        public void ConfigureUsageLoggingViewName(string toolNameToLog)
        {
            this.toolName = toolNameToLog;
        }

        protected bool IsConversationTrackingToolsAvailable()
        {
            var instruments = this.selectionSupport.Value.Instruments;
            // Uses the left instrument when one is present, otherwise the right one.
            return (instruments.HasLeft ? instruments.Left : instruments.Right).GetGeneration().Major >= 6;
        }

        public string Name
        {
            get { return this.toolName; }
        }

        protected void UpdateSessionLegends()
        {
            // Clearing first makes repeated calls rebuild the list instead of appending to it.
            this.Legends.Items.Clear();
            for (int i = 0; i < this.LegendsData.Count; i++)
            {
                var session = this.LegendsData[i];
                // Example: SessionNumbers 7 and 9 give Ids ID_1 and ID_2, and only session 9 may
                // show its end date as the localized Today text.
                int latestSessionId = this.LegendsData.Last().SessionNumber;
                int sessionNumber = i + 1;
                string legendLabel = this.CreateLegendLabelForSession(session, latestSessionId, sessionNumber);

                this.Legends.Items.Add(
                    new UIDataItem
                    {
                        Id = $"ID_{sessionNumber}",
                        Label = legendLabel
                    });
            }
        }

        protected string CreateLegendLabelForSession(
            (int SessionNumber, DateTime StartDate, DateTime EndDate) session,
            int latestSessionId,
            int sessionNumber)
        {
            string dates = this.GetDatesAsString(session.StartDate, session.EndDate, session.SessionNumber == latestSessionId);
            // Counts calendar-day boundaries, not elapsed time: a start at 23:00 and an end at
            // 01:00 two days later gives 2, although only 26 hours pass.
            int durationInDays = (session.EndDate.Date - session.StartDate.Date).Days;
            // The format receives the 1-based position, the date range text and the day count as
            // arguments 0, 1 and 2.
            return string.Format(this.GetLocalizedString(this.SessionAndDateFormatKey), sessionNumber, dates, durationInDays);
        }

        protected string GetDatesAsString(DateTime startDate, DateTime endDate, bool isLatestSession)
        {
            string formattedStartDate = this.GetDateAsFormattedString(startDate);
            // The end date becomes the Today text only for the latest session and only when its
            // date equals the current local date.
            string formattedEndDate = isLatestSession ? IsToday(endDate) ? this.GetLocalizedString(this.TodayKey) : this.GetDateAsFormattedString(endDate) : this.GetDateAsFormattedString(endDate);

            return string.Format(this.GetLocalizedString(this.DateToFromFormatKey), formattedStartDate, formattedEndDate);
        }

        /// <summary>
        /// Pairs graphPoints and sessionNumbers by index, iterating over sessionNumbers, so
        /// graphPoints needs at least as many entries. Items are produced lazily as the result is
        /// enumerated.
        /// </summary>
        protected IEnumerable<ExtendedHierarchicalUIData> GetLabelItems(GraphPoint[] graphPoints, int[] sessionNumbers, Dictionary<int, UIDataItem[]> toolTipsForSessions)
        {
            for (var graphPointIndex = 0; graphPointIndex < sessionNumbers.Length; graphPointIndex++)
            {
                GraphPoint graphPoint = graphPoints[graphPointIndex];
                int sessionId = sessionNumbers[graphPointIndex];
                var extendedHierarchicalUIData = new ExtendedHierarchicalUIData
                {
                    Id = graphPoint.MarkerName,
                    IsHighlighted = true,
                };

                // Sessions with no tooltip entry get an item with no child items.
                if (toolTipsForSessions.TryGetValue(sessionId, out UIDataItem[] tooltips))
                {
                    extendedHierarchicalUIData.Items.AddRange(tooltips);
                }

                // A per-iteration copy, so each item's delegates format their own bar value later;
                // the axis label is null for values of zero or below.
                double graphValue = graphPoint.Y;
                extendedHierarchicalUIData.SetResourceDelegates(
                    () => string.Format(GraphBarValueFormatKey.GetString(), graphValue),
                    () => graphValue > 0 ? string.Format(this.XAxisLabelFormatKey.GetString(), sessionId) : null);

                yield return extendedHierarchicalUIData;
            }
        }

        /// <summary>
        /// Groups sessions that share both StartDate and EndDate and keeps only the highest
        /// SessionId of each group, in order of the group's first occurrence. Example: ids 1 (A–B),
        /// 2 (C–D), 3 (A–B) give [3, 2]. Each session matches itself, so the count is never zero.
        /// </summary>
        protected MemorySession[] FilterForDuplicates(MemorySession[] originalSessions)
        {
            var newList = new List<MemorySession>();
            foreach (var originalSession in originalSessions)
            {
                var sessionsCovering =
                    originalSessions.Where(
                        memorySession => memorySession.StartDate.Equals(originalSession.StartDate) && memorySession.EndDate.Equals(originalSession.EndDate));
                if (sessionsCovering.Count() > 1)
                {
                    int maxSessionId = sessionsCovering.Max(s => s.SessionId);
                    if (!newList.Any(fs => fs.SessionId == maxSessionId))
                    {
                        newList.Add(sessionsCovering.Single(sess => sess.SessionId == maxSessionId));
                    }
                }
                else if (sessionsCovering.Count() == 1)
                {
                    newList.Add(originalSession);
                }
            }

            return newList.ToArray();
        }

        protected MemorySession[] GetMostRecentMemorySessions(MemorySession[] memorySessions)
        {
            // Keeps the tail in array order: 6 sessions skip 2 and keep 4; 3 sessions skip none.
            int numberOfSessionsToSkip = Math.Max(0, memorySessions.Count() - MaximumSessionHistory);
            return memorySessions.Skip(numberOfSessionsToSkip).ToArray();
        }

        /// <summary>
        /// Rounds each value to the given decimals, then shifts single units so the total equals
        /// forceSum. If any value is null, it returns all zeros instead.
        /// </summary>
        protected static List<double> ExactRounding(IReadOnlyList<double?> source, double forceSum, int decimals)
        {
            if (source.Any(s => s == null))
            {
                return Enumerable.Repeat<double>(0, source.Count).ToList();
            }

            var original = source.Select(s => s.GetValueOrDefault()).ToArray();
            var rounded = original.Select(x => Math.Round(x, decimals)).ToList();

            // Example (decimals 0, forceSum 100): 33.4, 33.3, 33.3 round to 33, 33, 33, leaving 1
            // missing.
            double missing = forceSum - rounded.Sum();

            if (missing == 0)
            {
                return rounded;
            }

            // One unit in the last kept decimal, signed like missing, e.g. decimals 1 gives about
            // 0.1.
            double deltaUnit = Convert.ToDouble(Math.Pow(0.1, decimals)) * Math.Sign(missing);

            IEnumerable<int> orderedRoundingDifferences;
            // When the total is too high, the values that were rounded up the most lose a unit
            // first, and ties go to the higher index. Example: 1.6, 1.6, 1.8 with forceSum 5
            // rounds to 2, 2, 2; index 1 is lowered, giving 2, 1, 2.
            if (missing < 0)
            {
                orderedRoundingDifferences = original
                    .Zip(Enumerable.Range(0, int.MaxValue), (x, index) => new { x, index })
                    .OrderBy(a => original[a.index] - rounded[a.index])
                    .ThenByDescending(a => a.index)
                    .Select(a => a.index).ToList();
            }
            else
            {
                // When the total is too low, the values that were rounded down the most gain a
                // unit first; in the 33.4 example index 0 becomes 34.
                orderedRoundingDifferences = original
                    .Zip(Enumerable.Range(0, int.MaxValue), (x, index) => new { x, index })
                    .OrderByDescending(a => original[a.index] - rounded[a.index])
                    .Select(a => a.index).ToList();
            }

            // Cycles through the ordered indices so a shortfall larger than the count adjusts some
            // values more than once. Convert.ToInt32 rounds the quotient to the nearest integer,
            // which absorbs floating-point error such as 0.9999999.
            var lst = Enumerable.Repeat(orderedRoundingDifferences, int.MaxValue).SelectMany(x => x).Take(Convert.ToInt32(missing / deltaUnit)).ToList();

            lst.ForEach(index =>
            {
                rounded[index] += deltaUnit;
            });

            return rounded;
        }


        protected abstract string GetDateAsFormattedString(DateTime dateTime);

        /// <summary>
        /// Called by Initialize after the legends and tool description are built, and before
        /// UpdateAxis.
        /// </summary>
        protected abstract void UpdateCurves();

        protected abstract void UpdateAxis();

        private void UpdateToolDescription()
        {
            // The Id is the literal property name, the same nameof pattern used for the three
            // legends.
            this.ToolDescription = new UIDataItem
            {
                Id = nameof(this.ToolDescription),
                LabelKey = this.ToolLabelKey,
                DescriptionKey = this.ToolDescriptionKey
            };
        }

        private void UpdateLegends()
        {
            this.LegendComplex = new UIDataItem
            {
                Id = nameof(this.LegendComplex),
                LabelKey = this.LegendComplexLabelKey,
                DescriptionKey = this.LegendComplexDescriptionKey,
            };

            this.LegendModerate = new UIDataItem
            {
                Id = nameof(this.LegendModerate),
                LabelKey = this.LegendModerateLabelKey,
                DescriptionKey = this.LegendModerateDescriptionKey,
            };

            this.LegendSimple = new UIDataItem
            {
                Id = nameof(this.LegendSimple),
                LabelKey = this.LegendSimpleLabelKey,
                DescriptionKey = this.LegendSimpleDescriptionKey,
            };
        }

        private static bool IsToday(DateTime date)
        {
            // Compares date parts only, against the local current date.
            return DateTime.Today.Date == date.Date;
        }
    }
}
