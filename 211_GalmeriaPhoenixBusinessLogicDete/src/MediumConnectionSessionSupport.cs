/*
 * Supplies helpers for medium connection sessions: GUID-based session IDs, connection strings
 * built from the communication medium and fitting-session data, and the fitting software version
 * read from session storage.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System;
    using System.Globalization;

    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IMediumConnectionSessionSupport), IsSingleton = true)]
    internal class MediumConnectionSessionSupport : IMediumConnectionSessionSupport
    {
        private readonly ISessionStorage sessionStorage;
        private readonly ITelririaProgrammerManager telririaProgrammerManager;

        [ImportingConstructor]
        public MediumConnectionSessionSupport(
            ISessionStorage sessionStorage,
            ITelririaProgrammerManager telririaProgrammerManager)
        {
            this.sessionStorage = sessionStorage;
            this.telririaProgrammerManager = telririaProgrammerManager;
        }

        /// <inheritdoc/>
        public string GenerateMediumConnectionId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <inheritdoc/>
        public string CreateConnectionString(
            string fittingSessionId,
            CommunicationMedium medium)
        {
            // The serial number is always 0. For a medium whose mapped name is N, the base string
            // is "name=N;serialNo=0;".
            var connectionString = string.Format(
                CultureInfo.InvariantCulture,
                "name={0};serialNo={1};",
                MediumHelper.MediumNameMapper[medium],
                0);

            if (medium == CommunicationMedium.Remote)
            {
                // The null-forgiving operators assume that a Remote session always has a social
                // client with remote assistance data.
                var remoteAssistanceId = this.sessionStorage.GetSessionForRead(fittingSessionId)
                    .ClientData.SocialClient!.RemoteAssistanceData!.RemoteAssistanceId;
                // The appended part has no trailing semicolon, giving for example
                // "name=N;serialNo=0;Participant=Hcp;RemoteAssistanceId=R".
                connectionString += "Participant=Hcp;RemoteAssistanceId=" + remoteAssistanceId;
            }
            else if (medium == CommunicationMedium.Telriria)
            {
                // Peer ID and transport layer type are read from the Telriria programmer at the
                // moment the string is built.
                connectionString += "peerId=" + this.telririaProgrammerManager.GetPeerId() + ";transportLayerType=" + this.telririaProgrammerManager.GetTransportLayerType();
            }

            return connectionString;
        }

        /// <inheritdoc/>
        public Version GetFittingSoftwareVersion(string fittingSessionId)
        {
            // Version() is 0.0, which is returned when no session data or no stored version
            // exists. A stored 2, 5, 1 gives 2.5.1.
            var fittingSoftwareVersion = new Version();
            var sessionData = this.sessionStorage?.GetSessionForRead(fittingSessionId);
            if (sessionData?.FittingSoftwareVersion != null!)
            {
                fittingSoftwareVersion = new Version(
                    sessionData.FittingSoftwareVersion.MajorVersion,
                    sessionData.FittingSoftwareVersion.MinorVersion,
                    sessionData.FittingSoftwareVersion.PatchVersion);
            }

            return fittingSoftwareVersion;
        }
    }
}
