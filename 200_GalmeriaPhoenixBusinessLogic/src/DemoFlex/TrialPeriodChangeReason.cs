namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    /// <summary>
    ///     Describes reason for trial period length change.
    /// </summary>
    public enum TrialPeriodChangeReason
    {
        /// <summary>
        ///     The trial period duration has been manually set.
        /// </summary>
        Manual,

        /// <summary>
        ///     The trial period duration has been set by wireless protocol upon programming.
        /// </summary>
        NewFitting,

        /// <summary>
        ///     Trial period duration must be set to zero because HI was already muted.
        /// </summary>
        HiWasAlreadyMuted,

        /// <summary>
        ///     The trial period duration has been set due to patient change.
        /// </summary>
        PatientChanged,
        User = 200,
        NewInstrumentConnect = 4,
        NegativeTrialPeriodOnConnect = 5,
        DifferentDemoUser = 6,
        // 174 DemoManagerModuleBase shows no default-period notice for a change of unknown reason (own value)
        Unknown = 201
    }
}
