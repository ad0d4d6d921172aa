/*
 * Reads and deletes Bluetooth LE bondings on connected instruments through the utility manager,
 * and mirrors the paired-device lists into the session. DeleteBonding removes a bonding on each
 * connected side it is given, then forces a fresh read. UpdatePairedDevicesSessionList reads only
 * sides whose IsBlePairedDevicesInfoRead flag is still false. Both paths convert the hardware
 * layer's comma-separated lists into BlePairedDevice arrays. A side's array is written to the
 * instrument selection only when it differs from the stored one, and IsSaved is then cleared. The
 * asynchronous utility-manager calls are waited on synchronously.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.Utility;
using Galmeria.Phoenix.Composition;

[Export(typeof(IBondingSupport))]
internal class BondingSupport : IBondingSupport, ILoggable
{
    private readonly IUtilityManager utilityManager;
    private readonly ILogging<BondingSupport> logger;

    /// <inheritdoc />
    public ILogging Logging => this.logger;

    [ImportingConstructor]
    public BondingSupport([Instance("ServiceWrapper")] IUtilityManager utilityManager, ILogging<BondingSupport> logger)
    {
        this.utilityManager = utilityManager;
        this.logger = logger;
    }

    /// <inheritdoc />
    public void DeleteBonding(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] sides, Sideable<int> sideableIndex)
    {
        // With no connected side at all, the call returns before any deletion or re-read.
        if (!this.HasConnection(mediumConnectionSession))
        {
            this.Logging.Log().Debug(nameof(this.DeleteBonding) + ": No instruments connected. Call ignored");
            return;
        }

        foreach (var currentSide in sides)
        {
            var connectionState = mediumConnectionSession.ConnectionState.Value(currentSide);
            if (connectionState == null || connectionState.ConnectionStatus != InstrumentConnectionStatus.CONNECTED)
            {
                this.Logging.Log().Warn(nameof(this.DeleteBonding) + ": No connection on the side:{0}", currentSide);
                continue;
            }

            this.Logging.Log().Info(nameof(this.DeleteBonding) + ": Deleting bonding on {0} side", currentSide);
            // sideableIndex supplies the bonding index for this side. GetAwaiter().GetResult()
            // blocks and rethrows the original exception rather than an AggregateException.
            this.utilityManager.DeleteBondingAsync(mediumConnectionSession.MediumConnectionId, connectionState.CommunicationPort, sideableIndex.Value(currentSide)).GetAwaiter().GetResult();
        }

        // Forced reading re-reads every connected side even if its list was read before, so the
        // session reflects the deletion.
        this.UpdatePairedDevicesSessionListImpl(sessionData, mediumConnectionSession, sides, true);
    }

    /// <inheritdoc />
    public void UpdatePairedDevicesSessionList(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] sides)
    {
        this.UpdatePairedDevicesSessionListImpl(sessionData, mediumConnectionSession, sides, false);
    }

    private void UpdatePairedDevicesSessionListImpl(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] sides, bool forceReading)
    {
        if (!this.HasConnection(mediumConnectionSession))
        {
            this.Logging.Log().Debug(nameof(this.UpdatePairedDevicesSessionListImpl) + ": No instruments connected. Call ignored");
            return;
        }

        var pairingData = new List<(StrictSide, BlePairedDevice[])>();

        foreach (var currentSide in sides)
        {
            var connectionState = mediumConnectionSession.ConnectionState.Value(currentSide);
            // A side without connection state is skipped silently, while a known but disconnected
            // side is logged as a warning.
            if (connectionState == null)
            {
                continue;
            }

            if (connectionState.ConnectionStatus != InstrumentConnectionStatus.CONNECTED)
            {
                this.Logging.Log().Warn(nameof(this.UpdatePairedDevicesSessionListImpl) + ": No connection on the side:{0}", currentSide);
                continue;
            }

            // Without forcing, each side's list is read once per connection state. Later calls
            // skip the side until a forced read happens.
            if (!forceReading && connectionState.IsBlePairedDevicesInfoRead)
            {
                this.Logging.Log().Info(nameof(this.UpdatePairedDevicesSessionListImpl) + ": IsBlePairedDevicesInfoRead is true side:{0}. Side skipped", currentSide);
                continue;
            }

            this.Logging.Log().Info(nameof(this.UpdatePairedDevicesSessionListImpl) + ": Getting bonded list on {0} side", currentSide);
            // .Result blocks until the list arrives, and a failure surfaces wrapped in an
            // AggregateException.
            var sideHalData = this.utilityManager.GetBondingListAsync(mediumConnectionSession.MediumConnectionId, connectionState.CommunicationPort).Result;

            if (sideHalData != null)
            {
                // The flag is set only when data arrived, so a side that returned null is read
                // again on the next call.
                connectionState.IsBlePairedDevicesInfoRead = true;
                var blDevices = this.ConvertBleDataFromHalToBl(sideHalData, currentSide);
                pairingData.Add((currentSide, blDevices));
            }
        }

        this.UpdateSessionDataForBle(sessionData, pairingData);
    }

    private void UpdateSessionDataForBle(SessionData sessionData, IReadOnlyList<(StrictSide Side, BlePairedDevice[] BlePairedDevices)> pairingData)
    {
        foreach ((StrictSide currentSide, BlePairedDevice[] devices) in pairingData)
        {
            // Sides missing from the instrument selection are ignored, even though their list was
            // read.
            if (sessionData.InstrumentSelection.HasSide(currentSide))
            {
                var oldData = sessionData.InstrumentSelection.Value(currentSide).BlePairedDevices;
                var newData = devices;

                // Equal lists leave the session untouched, so IsSaved is cleared only on a real
                // change.
                if (!AreBlePairedDeviceEqual(oldData, newData))
                {
                    sessionData.InstrumentSelection.Value(currentSide).BlePairedDevices = newData;
                    sessionData.IsSaved = false;
                }
            }
        }
    }

    private BlePairedDevice[]? ConvertBleDataFromHalToBl(BondingList sideHalData, StrictSide side)
    {
        if (sideHalData == null)
        {
            this.Logging.Log().Warn(nameof(this.ConvertBleDataFromHalToBl) + ": no BLE data available to convert");
            return null;
        }

        // Entry i of each list describes one bonding, so the type and address lists must have at
        // least as many entries as the index list. int.Parse throws on a non-numeric index.
        var bondingIndexList = sideHalData.BondingIndexList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        var deviceTypeArray = sideHalData.DeviceTypeList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        var addressArray = sideHalData.AddressList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        var newBlePairedDevices = new List<BlePairedDevice>();
        for (var i = 0; i < bondingIndexList.Count; i++)
        {
            // Entries whose type is not a number, or not a defined DeviceType, are dropped, so the
            // result can be shorter than the index list. Example: indexes "0,3" with addresses
            // "A1,B2" and valid types give Index 0 at A1 and Index 3 at B2.
            if (int.TryParse(deviceTypeArray[i], out int intDeviceType) && Enum.IsDefined(typeof(DeviceType), intDeviceType))
            {
                var deviceType = (DeviceType)intDeviceType;

                // HAL can return CROS devices in scan, PTM only support HearingAid, not a side-device
                if (deviceType is DeviceType.CrosTransmitter or DeviceType.CrosReceiver or DeviceType.LocalCrosMaster)
                {
                    deviceType = DeviceType.HearingAid;
                }

                var blePairedDevice = new BlePairedDevice
                {
                    Side = side,
                    Index = bondingIndexList[i],
                    DeviceType = deviceType.ToBusinessLogicDeviceType(),
                    BluetoothAddress = addressArray[i]
                };

                newBlePairedDevices.Add(blePairedDevice);
            }
        }

        return newBlePairedDevices.ToArray();
    }

    /// <summary>
    /// Two null arrays count as equal and a single null as unequal. Otherwise SessionDataComparison
    /// decides.
    /// </summary>
    public static bool AreBlePairedDeviceEqual(BlePairedDevice[] x, BlePairedDevice[] y)
    {
        if (x == null)
        {
            return y == null;
        }

        if (y == null)
        {
            return false;
        }

        return SessionDataComparison.AreBlePairedDevicesEqual(x, y);
    }

    private bool HasConnection(MediumConnectionSession mediumConnectionSession)
    {
        if (mediumConnectionSession == null)
        {
            return false;
        }

        // A null session counts as unconnected; one CONNECTED side is enough for true.
        return mediumConnectionSession.ConnectionState.AsEnumerable().Any(e => e.ConnectionStatus == InstrumentConnectionStatus.CONNECTED);
    }
}
