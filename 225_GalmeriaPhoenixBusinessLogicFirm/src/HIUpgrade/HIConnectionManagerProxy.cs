/*
 * Opens a medium connection session for a firmware upgrade session and assigns a communication
 * medium to it, storing the state under the upgrade session id with a "/M/" prefix.
 * OpenMediumSession first looks for a stored connection for the upgrade session. A stale one,
 * which has a connection string and connection state, is disconnected, released and deleted, then
 * recreated empty. A session without a connection string gets one built from the medium kind, plus
 * a connection manager session. Then the medium is assigned if it isn't yet, and the storage
 * transaction is committed. Static helpers map the medium to name and edition text.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
// using Galmeria.Phoenix.BusinessLogic.HardwareAbstraction;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    [Export(typeof(IHIConnectionManagerProxy), IsSingleton = true)]
    internal class HIConnectionManagerProxy : IHIConnectionManagerProxy
    {
        private readonly IHIConnectionManager hiConnectionManager;
        private readonly IMediumConnectionStorage mediumConnectionStorage;

        private readonly IConnectEngineWrapper connectEngine;
        private readonly ITelririaProgrammerEngine telririaProgrammerEngine;

        [ImportingConstructor]
        public HIConnectionManagerProxy(
            IMediumConnectionStorage mediumConnectionStorage,
            [Instance("ServiceWrapper")] IHIConnectionManager hiConnectionManager,
            IConnectEngineWrapper connectEngine,
            ITelririaProgrammerEngine telririaProgrammerEngine)
        {
            this.hiConnectionManager = hiConnectionManager;
            this.mediumConnectionStorage = mediumConnectionStorage;

            this.connectEngine = connectEngine;
            this.telririaProgrammerEngine = telririaProgrammerEngine;
        }

        public async Task<(string MediumSessionId, bool IsMediumAssigned)> OpenMediumSession(string upgradeSessionId, UpgradeCommunicationMedium medium, string applicationVersion)
        {
            const string SharedMediumSessionIdPrefixDepreciated = "/M/";
            // For upgradeSessionId "abc" this gives "/M/abc", which becomes both the storage key
            // and the connection manager session id.
            var reconnectMediumSessionId = SharedMediumSessionIdPrefixDepreciated + upgradeSessionId;
            // Creates a fresh storage entry under the prefixed id and throws if storage refuses
            // it. The new session starts with empty backups for both sides and no detected
            // instruments.
            IMediumConnectionSessionTransaction Fn()
            {
                if (!mediumConnectionStorage.TryGetOrCreateMediumConnectionForWrite(reconnectMediumSessionId, out var tx))
                {
                    throw new InvalidOperationException($"Unable to TryGetOrCreateMediumConnectionForWrite for newly generated ID '{reconnectMediumSessionId}'");
                }
                tx.Session = new MediumConnectionSession()
                {
                    MediumConnectionId = reconnectMediumSessionId,
                    FittingSessionId = upgradeSessionId,
                    DeviceDataToRevertTo = new Sideable<DeviceDataBackup>
                    {
                        Left = new DeviceDataBackup(),
                        Right = new DeviceDataBackup(),
                    },
                    DetectedInstruments = Array.Empty<DetectedInstruments.InstrumentBase>(),
                };
                return tx;
            }

            async Task<IMediumConnectionSessionTransaction> FindOrCreateMediumConnection()
            {
                // The lookup uses the unprefixed upgradeSessionId, while entries are created under
                // the prefixed id. When nothing is found, a fresh entry is created.
                if (!mediumConnectionStorage.TryFindMediumConnectionForWrite(upgradeSessionId, out var mcTx))
                {
                    return Fn();
                }

                // We imagine the reconnect case where the UpgradeSessionId stays static for a device session.
                if (!string.IsNullOrEmpty(mcTx.Session.MediumConnectionString) && mcTx.Session.ConnectionState.Any())
                {
                    await connectEngine.DisconnectInstruments(mcTx.Session, false).ConfigureAwait(false);
                    // Order here is disconnect instruments, dispose the transaction, release the
                    // medium, then delete the entry. Only after that is a new one created under
                    // the same prefixed id. The released session object is the one read from the
                    // disposed transaction.
                    mcTx.Dispose();
                    await connectEngine.ReleaseMedium(mcTx.Session).ConfigureAwait(false);
                    mediumConnectionStorage.TryDeleteMediumConnection(mcTx.MediumConnectionSessionId);

                    return Fn();
                }
                return mcTx;
            }

            // The using disposes the transaction when the method ends, after Commit.
            using var mediumConnectionTx = await FindOrCreateMediumConnection().ConfigureAwait(false);

            // Only a session with no connection string gets one and gets a connection manager
            // session. A reused session keeps both.
            if (string.IsNullOrEmpty(mediumConnectionTx.Session.MediumConnectionString))
            {
                var mediumConnectionString = CreateMediumConnectionString(medium);
                mediumConnectionTx.Session.MediumConnectionString = mediumConnectionString;
                var session = new SessionInfo
                {
                    ApplicationId = 1,
                    ApplicationReleaseType = "Unknown",
                    ApplicationVersion = ParseApplicationVersion(applicationVersion)
                };
                hiConnectionManager.CreateSession(mediumConnectionTx.MediumConnectionSessionId, session);
            }
            // Assignment runs only once per stored session, because the result is saved in
            // IsMediumAssigned and later calls skip it. A false result is stored too, so the next
            // call tries again.
            if (!mediumConnectionTx.Session.IsMediumAssigned)
            {
                mediumConnectionTx.Session.IsMediumAssigned = await hiConnectionManager.AssignMediumAsync(mediumConnectionTx.MediumConnectionSessionId, null, mediumConnectionTx.Session.MediumConnectionString).ConfigureAwait(false);
            }

            mediumConnectionTx.Commit();

            return (mediumConnectionTx.MediumConnectionSessionId, mediumConnectionTx.Session.IsMediumAssigned);
        }

        private string CreateMediumConnectionString(UpgradeCommunicationMedium medium)
        {
            // For Hipro2 this builds "name=Hipro;Edition=HighSpeedUSB;serialNo=0;".
            string mediumConnectionString =
                $"name={GetMediumName(medium)};" +
                $"Edition={GetMediumEdition(medium)};" +
                // serialNo is important in some cases, but setting zero is sufficient for firmware upgrade
                $"serialNo=0;";
            // A wireless dongle gets "name=WirelessCapableDongle;Edition=NotSpecified;serialNo=0;"
            // followed by peerId and transportLayerType from the programmer engine, with no
            // trailing semicolon.
            if (medium == UpgradeCommunicationMedium.WirelessCapableDongle)
            {
                mediumConnectionString +=
                    $"peerId={telririaProgrammerEngine.PeerId};" +
                    $"transportLayerType={telririaProgrammerEngine.TransportLayerType}";
            }
            return mediumConnectionString;
        }

        private Version ParseApplicationVersion(string applicationVersion)
        {
            // "2.3" parses to version 2.3. Null, empty or unparsable text falls back to 1.0.0.
            if (Version.TryParse(applicationVersion, out Version appVersion))
            {
                return appVersion;
            }

            // default version
            return new Version("1.0.0");
        }

        private static string GetMediumEdition(UpgradeCommunicationMedium medium)
        {
            switch (medium)
            {
                case UpgradeCommunicationMedium.Hipro:
                    return "ComPort";
                case UpgradeCommunicationMedium.HiproUsb:
                    return "USB";
                case UpgradeCommunicationMedium.Hipro2:
                    return "HighSpeedUSB";
            }
            // Any medium other than the three Hipro kinds gets this edition.
            return "NotSpecified";
        }

        private static string GetMediumName(UpgradeCommunicationMedium medium)
        {
            switch (medium)
            {
                case UpgradeCommunicationMedium.Hipro2:
                case UpgradeCommunicationMedium.HiproUsb:
                case UpgradeCommunicationMedium.Hipro:
                    return "Hipro";
            }
            // Media outside the Hipro family use their enum name as the medium name.
            return medium.ToString();
        }
    }
}
