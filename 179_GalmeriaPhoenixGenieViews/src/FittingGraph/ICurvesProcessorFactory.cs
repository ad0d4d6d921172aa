namespace Galmeria.Phoenix.GenieViews.FittingGraph;

/// <summary>
/// Provides a creation of curves processors.
/// </summary>
public interface ICurvesProcessorFactory
{
    /// <summary>
    /// Creates a curves processor.
    /// </summary>
    /// <param name="synchronous">Whether the processor works synchronously.</param>
    /// <returns>The created processor.</returns>
    ICurvesProcessor Create(bool synchronous);
}
