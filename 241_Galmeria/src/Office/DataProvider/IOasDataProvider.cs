/*
 * Top-level data provider for a connection: reports version and connection key, hands out the
 * active client, client and user managers and activity logger, and carries FastView limits and the
 * replies to disconnect and patient-switch requests. HasClientManager and HasActivityLogger sit
 * beside their getters so a caller can test before asking.
 */
namespace Galmeria.Office.DataProvider
{
    public interface IOasDataProvider
    {
        string Version { get; }
        ConnectionKey CurrentConnectionKey { get; }

        IClient GetActiveClient();

        bool HasClientManager();

        bool SupportsFastView();

        int MaxFastViewSize { get; }

        string GetServerMachineName();

        IClientManager GetClientManager();

        IUser GetActiveUser();
        IUserManager GetUserManager();

        bool HasActivityLogger();

        IActivityLogger GetActivityLogger();

        bool IsConnected();

        void DisconnectRequestReply(bool accept);

        void SwitchPatientRequestReply(bool accept);
    }
}
