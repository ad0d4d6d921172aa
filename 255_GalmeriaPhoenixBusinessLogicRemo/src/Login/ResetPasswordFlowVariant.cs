namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Login
{
    public enum ResetPasswordFlowVariant
    {
        B2C,
        Customized
    }
}
