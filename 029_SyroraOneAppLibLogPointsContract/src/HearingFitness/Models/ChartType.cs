using System.Runtime.Serialization;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness.Models;

/// <summary>
/// Represents constant values, which indicates type of the chart.
/// </summary>
/// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum ChartType
{
    BarChart,
    LineChart,
    [EnumMember(Value = "")]
    Empty,
}
