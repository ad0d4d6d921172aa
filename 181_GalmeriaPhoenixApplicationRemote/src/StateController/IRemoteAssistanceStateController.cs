/*
 * Commands sent to the remote assistance state controller. They cover on and off, login, visit
 * start, connect by ID, reconnect and disconnect, password reset, tinnitus acknowledgement, device
 * selection saving and WebView2 navigation failure.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController;

public interface IRemoteAssistanceStateController
{
    void TurnOn();
    void TurnOff();
    void ExecuteLogin();
    void StartVisit();

    void Connect(string remoteAssistanceId);

    void Reconnect();

    void Disconnect();

    void ResetPassword();
    void SubmitEmail(string email);

    void AcknowledgeTinnitusWarning();

    void SaveAudioVideoSelection();

    void WebView2NavigationFailed();
}
