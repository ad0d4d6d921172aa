/*
 * Supplies which reset password flow variant applies.
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Login
{
    public interface IResetPasswordFlowVariantProvider
    {
        ResetPasswordFlowVariant ResetPasswordFlowVariant { get; }
    }
}
