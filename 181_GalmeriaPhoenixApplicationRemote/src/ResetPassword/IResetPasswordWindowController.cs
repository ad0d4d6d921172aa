/*
 * WCF service contract to open and close the reset password window and to query whether it is
 * open.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ResetPassword;

[ServiceContract]
public interface IResetPasswordWindowController
{
    void Open();
    void Close();
    bool IsOpened { get; }
}
