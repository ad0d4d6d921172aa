namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Login
{
    public enum ResetPasswordFlowVariant
    {
        B2C,
        Customized,

        // Another name the callers use for the same value.
        Default = B2C
    }
}
