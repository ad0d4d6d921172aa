/*
 * Wraps one connected data accessor and exposes the office data of that connection. Most members
 * forward straight to the accessor. The client manager, user manager and activity logger are built
 * once in the constructor over the same accessor and handed out on request. Whether the client
 * manager and activity logger are returned depends on the accessor's support flags, which are read
 * on every call, so they come back as null when the accessor does not support them.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// The office data of one connection, reached through the data accessor the office system connected.
    /// </summary>
    internal sealed class OasDataProvider : IOasDataProvider
    {
        private readonly IDataAccessor dataAccessor;
        private readonly ClientManager clientManager;
        private readonly UserManager userManager;
        private readonly ActivityLogger activityLogger;

        public OasDataProvider(IDataAccessor dataAccessor)
        {
            this.dataAccessor = dataAccessor;
            // The session-management flag is read once, here, and passed by value. A later change
            // in the accessor is not seen by the client manager.
            clientManager = new ClientManager(dataAccessor, dataAccessor.IsSessionManagementSupported);
            userManager = new UserManager(dataAccessor);
            activityLogger = new ActivityLogger(dataAccessor);
        }

        /// <summary>
        /// Reports this assembly's version, not any version of the connected accessor.
        /// </summary>
        public string Version => typeof(OasDataProvider).Assembly.GetName().Version.ToString();

        public ConnectionKey CurrentConnectionKey => dataAccessor.ConnectionKey;

        public int MaxFastViewSize => dataAccessor.MaxFastViewSize;

        public IClient GetActiveClient()
        {
            try
            {
                IClientId clientId = dataAccessor.GetActiveClientId();
                // Having no active client gives null instead of an exception.
                if (clientId == null)
                {
                    return null;
                }

                return new Client(dataAccessor, dataAccessor.LoadClientData(clientId));
            }
            catch (Exception ex) when (!(ex is OasDataProviderException))
            {
                // Any other failure is wrapped and keeps its message. An OasDataProviderException
                // already thrown passes through unchanged, so it is never wrapped twice.
                throw new OasDataProviderException(ex);
            }
        }

        public bool HasClientManager() => dataAccessor.IsClientManagementSupported;

        public bool SupportsFastView() => dataAccessor.CanProcessFastView;

        public string GetServerMachineName() => dataAccessor.GetServerMachineName();

        public IClientManager GetClientManager() => HasClientManager() ? clientManager : null;

        public IUser GetActiveUser() => dataAccessor.ActiveUser;

        public IUserManager GetUserManager() => userManager;

        public bool HasActivityLogger() => dataAccessor.IsActivityLoggingSupported;

        public IActivityLogger GetActivityLogger() => HasActivityLogger() ? activityLogger : null;

        public bool IsConnected() => dataAccessor.IsInitialized;

        public void DisconnectRequestReply(bool accept) => dataAccessor.DisconnectRequestReply(accept);

        public void SwitchPatientRequestReply(bool accept) => dataAccessor.SwitchPatientRequestReply(accept);
    }
}
