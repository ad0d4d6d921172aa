/*
 * Reset password view modes: the form, submission in progress, and submitted.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.ResetPassword;

public enum ResetPasswordViewMode
{
    ForgotPassword,
    Submitting,
    SubmitOk
}
