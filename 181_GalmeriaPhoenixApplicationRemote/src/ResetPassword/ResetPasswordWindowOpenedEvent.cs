/*
 * Published when the reset password view has been activated; carries no data.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ResetPassword
{
    public class ResetPasswordWindowOpenedEvent : PhoenixEvent<ResetPasswordWindowOpenedEvent>
    {
    }
}
