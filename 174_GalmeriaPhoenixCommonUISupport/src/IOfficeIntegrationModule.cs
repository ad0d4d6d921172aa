/*
 * Receives boolean replies to two questions: whether to switch patient and whether to disconnect.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IOfficeIntegrationModule
{
    void ReplyShouldSwitchPatient(bool shouldSwitch);

    void ReplyShouldDisconnect(bool shouldDisconnect);
}
