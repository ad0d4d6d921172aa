namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    /// <summary>
    ///     Describes a result of operation, performed at the wireless level.
    /// </summary>
    public enum TrialPeriodOperationResult
    {
        /// <summary>
        ///     The operation has been performed successfully.
        /// </summary>
        Success,

        /// <summary>
        ///     The communication with HI has failed for some reason so that operation can't be performed.
        /// </summary>
        HiCommunicationFailed,

        /// <summary>
        ///     The connected HI does not support the DemoFlex Timer or is not in the correct state (production / wearing)
        /// </summary>
        NotSupported,
        Error = 3,
        Failure = 4
    }
}
