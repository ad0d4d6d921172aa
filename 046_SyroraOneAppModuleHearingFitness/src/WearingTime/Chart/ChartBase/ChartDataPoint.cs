using System;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;

/// <summary>
/// One chart column: the daily average wear time in hours with its accuracy and the goal of the period.
/// </summary>
public sealed record ChartDataPoint(double Value, double Accuracy, double Goal, bool Inaccurate, Range<DateTimeOffset> TimeRange);

public enum ChartType
{
    Column,
    Linear
}
