namespace Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager
{
    public enum MeasuredLimitType
    {
        /// <summary>
        /// Order fixes the numeric values; appending keeps existing values stable.
        /// </summary>
        Original,
        Trimmed,
        // 179's feedback manager discards, checks and reduces the limit under this name (own value)
        LimitTelriria
    }
}
