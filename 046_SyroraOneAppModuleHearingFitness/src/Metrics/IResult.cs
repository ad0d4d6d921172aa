namespace Syrora.OneApp.Module.HearingFitness.Core.Metrics;

/// <summary>
/// Outcome of a wear time calculation: a <see cref="Result{T}"/> estimate or <see cref="NoResult"/>.
/// </summary>
public interface IResult
{
}
