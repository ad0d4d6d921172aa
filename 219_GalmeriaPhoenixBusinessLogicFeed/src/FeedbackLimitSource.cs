namespace Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager
{
    /// <summary>
    /// Depending on the <see cref="FeedbackLimitSource"/>, the behind limit
    /// can be either the measured max gain or the predicted max gain.
    /// </summary>
    public enum FeedbackLimitSource
    {
        /// <summary>
        /// Predicted is the default value, so an unset field reads as Predicted.
        /// </summary>
        Predicted,
        Measured
    }
}
