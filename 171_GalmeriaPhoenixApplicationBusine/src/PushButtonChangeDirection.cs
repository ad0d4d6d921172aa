namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Push button change direction defition.
    /// </summary>
    public enum PushButtonChangeDirection
    {
        /// <summary>
        /// Change can not be done
        /// </summary>
        NotAvailable = 0,

        /// <summary>
        /// Change up
        /// </summary>
        Up = 1,

        /// <summary>
        /// Change down
        /// </summary>
        Down = 2,

        /// <summary>
        /// Change towards starting point
        /// </summary>
        TurnAround = 3,

        /// <summary>
        /// Both up and down available
        /// </summary>
        UpAndDown = 4,

        // 179's volume-control overviews and commands compare PushButtonTrimmerHelper.GetPushButtonChangeDirection's
        // result with None; the helper answers NotAvailable when no direction is set
        None = NotAvailable
    }
}
