/*
 * A chart control that takes four drawer objects as bindable properties and layers them onto the
 * canvas when the base chart asks it to draw. Each property's change callback swaps the old drawer
 * for the new one as a logical child of the chart. DrawChart always paints the background grid
 * first. It then draws either column bars, with a daily goal line for weekly ranges only, or a
 * line chart.
 */
using Syrora.OneApp.Lib.UI.Core.Enums;
using Bindables.Maui;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.WearingTimeChart
{
    public sealed partial class WearingTimeChart : ChartBase.Chart
    {
        [BindableProperty(typeof(BackgroundGridDrawer), OnPropertyChanged = nameof(OnBackgroundGridDrawerChanged))]
        public static readonly BindableProperty BackgroundGridDrawerProperty;

        [BindableProperty(typeof(ColumnChartDrawer), OnPropertyChanged = nameof(OnColumnChartDrawerChanged))]
        public static readonly BindableProperty ColumnChartDrawerProperty;

        [BindableProperty(typeof(LinearChartDrawer), OnPropertyChanged = nameof(OnLinearChartDrawerChanged))]
        public static readonly BindableProperty LinearChartDrawerProperty;

        [BindableProperty(typeof(DailyGoalLineDrawer), OnPropertyChanged = nameof(OnDailyGoalLineDrawerChanged))]
        public static readonly BindableProperty DailyGoalLineDrawerProperty;

        /// <summary>
        /// Removing the old drawer before adding the new one leaves only the current drawer as a
        /// logical child, so the chart never keeps a stale drawer parented to it.
        /// </summary>
        private static void OnBackgroundGridDrawerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is WearingTimeChart chart)
            {
                chart.RemoveLogicalChild(oldValue as BackgroundGridDrawer);
                chart.AddLogicalChild(newValue as BackgroundGridDrawer);
            }
        }

        /// <summary>
        /// Same swap pattern as the grid drawer, applied to the column drawer.
        /// </summary>
        private static void OnColumnChartDrawerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is WearingTimeChart chart)
            {
                chart.RemoveLogicalChild(oldValue as ColumnChartDrawer);
                chart.AddLogicalChild(newValue as ColumnChartDrawer);
            }
        }

        private static void OnLinearChartDrawerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is WearingTimeChart chart)
            {
                chart.RemoveLogicalChild(oldValue as LinearChartDrawer);
                chart.AddLogicalChild(newValue as LinearChartDrawer);
            }
        }

        private static void OnDailyGoalLineDrawerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is WearingTimeChart chart)
            {
                chart.RemoveLogicalChild(oldValue as DailyGoalLineDrawer);
                chart.AddLogicalChild(newValue as DailyGoalLineDrawer);
            }
        }

        /// <summary>
        /// Any drawer left unset is skipped by the null-conditional calls, so a partly configured
        /// chart still draws whatever layers it has.
        /// </summary>
        protected override void DrawChart(ICanvas canvas, SizeF canvasSize, RectF bounds, ChartType chartType, DateRangeType dateRangeType, List<RenderPoint> renderPoints, float xPosition, float topValue)
        {
            // The grid comes first so the later series paint over it. It uses the full canvas size
            // rather than the plot bounds, and it is drawn for every chart type.
            BackgroundGridDrawer?.Draw(canvas, canvasSize, topValue);
            // Every chart type other than Column falls through to the line chart branch.
            if (chartType == ChartType.Column)
            {
                ColumnChartDrawer?.Draw(canvas, bounds, renderPoints, xPosition, topValue);
                // The goal line appears only on weekly column views. For example, Column with
                // Month draws the grid and bars and no goal line.
                if (dateRangeType == DateRangeType.Week)
                {
                    DailyGoalLineDrawer?.Draw(canvas, bounds, renderPoints, xPosition, topValue);
                }
            }
            else
            {
                LinearChartDrawer?.Draw(canvas, bounds, renderPoints, xPosition, topValue);
            }
        }
    }
}
