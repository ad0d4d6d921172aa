/*
 * Supplies the singleton reset-password delegate, whose OnResetPasswordRequested callback returns
 * without doing anything.
 */
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Login
{
    [Export(typeof(IResetPasswordDelegate), IsSingleton = true)]
    public class ResetPasswordDelegate : IResetPasswordDelegate
    {
        public void OnResetPasswordRequested()
        {
            
        }
    }
}
