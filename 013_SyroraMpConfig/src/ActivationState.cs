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
        Disabled
    }
}
