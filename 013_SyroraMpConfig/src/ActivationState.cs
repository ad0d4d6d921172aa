namespace Syrora.MpConfig
{
    /// <summary>
    /// Activation state of an instrument as returned by GetActivationState.
    /// </summary>
    public enum ActivationState
    {
        Selectable,
        Detectable,
        DelayedActivated,
        Disabled,
        /// <summary>
        /// No portfolio service is there to tell the state.
        /// </summary>
        Unknown,
        Activated = 200,
        Enabled = 201,
        ToBeActivated = DelayedActivated,
        // Names callers use
        Active = Selectable,
        DelayedActivation = DelayedActivated,
        Undetectable = 8,
        // Names callers use
        Hidden = 9,
        Authorized = Selectable,
        Unauthorized = 204,
        Delayed = DelayedActivated,
        AutoActivated = 10
    }
}
