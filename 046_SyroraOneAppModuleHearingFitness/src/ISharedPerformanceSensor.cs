namespace Syrora.OneApp.Module.HearingFitness.Core;

/// <summary>
/// A view model whose performance measurement is continued by the screens it opens, under one sensor id.
/// </summary>
public interface ISharedPerformanceSensor
{
    Guid SensorId { get; }

    string SensorName { get; }
}
