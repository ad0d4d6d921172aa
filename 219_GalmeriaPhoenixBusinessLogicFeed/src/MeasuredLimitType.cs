namespace Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager
{
    public enum MeasuredLimitType
    {
        /// <summary>
        /// Order fixes the numeric values; appending keeps existing values stable.
        /// </summary>
        Original,
        Trimmed
    }
}
