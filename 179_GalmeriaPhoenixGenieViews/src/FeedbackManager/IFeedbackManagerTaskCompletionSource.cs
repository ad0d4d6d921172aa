using System.Threading.Tasks;

using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;

namespace Galmeria.Phoenix.GenieViews.FeedbackManager;

/// <summary>
/// Task completion source for the FeedbackManager.
/// </summary>
public interface IFeedbackManagerTaskCompletionSource
{
    /// <summary>
    /// Discard the measured feedback limit.
    /// </summary>
    /// <param name="sessionId">Session Id of the session where the feedback limit was measured.</param>
    /// <param name="sides">Sides where the feedback limit should be discarded or null if it applies to both.</param>
    /// <param name="type">Type of the measured limit.</param>
    Task DiscardMeasurementAsync(string sessionId, StrictSide[] sides, MeasuredLimitType type);

    /// <summary>
    /// Restores the original (initial) gain.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="sides">Sides where the gain should be restored or null if it applies to both.</param>
    Task RestoreOriginalGainAsync(string sessionId, StrictSide[] sides);

    /// <summary>
    /// Reduces the gain to get rid of any feedback.
    /// </summary>
    /// <param name="sessionId">Session Id.</param>
    /// <param name="scope">Scope of the limit. Possible values:
    /// Attenuation - to reduce attenuation,
    /// GesclStabilityGain - stability gain of gESCL,
    /// FeedbackLimit - Feedback limit value.</param>
    /// <param name="type">Type of feedback limit.</param>
    Task ReduceGainAsync(string sessionId, ActionScope scope, MeasuredLimitType type);
}
