namespace Galmeria.Phoenix.GenieViews.FittingGraph;

/// <summary>
/// Holds the required information for feedback limit curve change count
/// </summary>
public interface IPreviousFeedbackLimitCache
{
    /// <summary>
    /// Gets the previous data to compare changed curves and changed count.
    /// </summary>
    /// <param name="fittingSessionId">The fitting session identifier.</param>
    /// <returns>Returns a struct object which holds the related data for  given  parameter.</returns>
    PreviousFeedbackLimitData GetPreviousFeedbackLimitsData(string fittingSessionId);
}
