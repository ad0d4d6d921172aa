namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    /// <summary>
    ///     Describes possible trial period lengths.
    /// </summary>
    public enum TrialPeriod
    {
        /// <summary>
        ///     One week.
        /// </summary>
        OneWeek = 7,

        /// <summary>
        ///     Two weeks.
        /// </summary>
        TwoWeeks = 14,

        /// <summary>
        ///     Three weeks.
        /// </summary>
        ThreeWeeks = 21,

        /// <summary>
        ///     Four weeks.
        /// </summary>
        FourWeeks = 28,

        /// <summary>
        ///     Six weeks.
        /// </summary>
        SixWeeks = 42,

        /// <summary>
        ///     Eight weeks.
        /// </summary>
        EightWeeks = 56,
        Unlimited = 0,
        FortyTwoDays = SixWeeks // 174 DemoFlexSupport's default trial period
    }
}
