/*
 * Collects the reply to a bonded-device query for one session and port, where the reply arrives as
 * a stream of characteristic values. CreateStreamingDevicesCompletionSource resets the list and
 * hands out a fresh TaskCompletionSource. Each matching value then adds one BondedDeviceInfo,
 * faults the source, or completes it with everything gathered when its first byte is zero.
 * Disconnects and lost BLE links fault the pending source so that a waiting caller is released.
 * Most other chip notifications are accepted and discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager;

internal class BondingServiceChipCallbacks : IBondingServiceChipCallbacks
{
    /// <summary>
    /// This is the same characteristic UUID that BondingServiceClient enables notifications for,
    /// and only values from it are parsed.
    /// </summary>
    public const string BondedDeviceInfoCharacteristics = "34DFC7CB-5252-430B-BA6D-DF2FE87914E7";
    private readonly string sessionId;
    private readonly string port;
    private readonly ILogger logger;
    private IList<BondedDeviceInfo>? bondedDeviceInfos;
    private TaskCompletionSource<BondedDeviceInfo[]>? streamingDevicesCompletionSources;

    public BondingServiceChipCallbacks(string sessionId, string port, ILogger logger)
    {
        this.sessionId = sessionId;
        this.port = port;
        this.logger = logger;
    }

    public void ConnectionStateChanged(string sessionId, string port, ChipService.ConnectionState connectionState)
    {
        // This reacts to any session and port passed in, without comparing them to this instance's
        // own.
        if (connectionState == ChipService.ConnectionState.Disconnected || connectionState == ChipService.ConnectionState.Disconnecting)
        {
            var errorMessage = $"Connection state changed to {connectionState} for sessionId: {sessionId}, port: {port}";

            logger?.Error(errorMessage);
            streamingDevicesCompletionSources?.TrySetException(new ArgumentException(errorMessage));
        }
    }

    public void CommunicationError(string sessionId, string port, string errorId, string infoMessage,
                                   bool recoverable, ChipService.AdditionalErrorInformation additionalErrorInformation)
    {
        // IGNORED - not being used
    }

    public void CommunicationStatesChanged(string sessionId, string port, ChipService.CommunicationStates communicationStates)
    {
        // IGNORED - not being used
    }

    public void ProgramChanged(string sessionId, string port, string program)
    {
        // IGNORED - not being used
    }

    public void BleConnectionStateChanged(string sessionId, string port, bool connected)
    {
        // IGNORED - not being used unless bluetooth connection is dropped
        if (!connected)
        {
            var errorMessage = $"BLE connection lost for sessionId: {sessionId}, port: {port}";
            logger?.Error(errorMessage);
            streamingDevicesCompletionSources?.TrySetException(new ArgumentException(errorMessage));
        }
    }

    public void BleBondingStateChanged(string sessionId, string port, ChipBluetoothBond bluetoothBond)
    {
        // IGNORED - not being used
    }

    public void EventReceived(string sessionId, string port, int serviceId, byte eventId, byte sequenceNumber,
                              IReadOnlyDictionary<string, object> output)
    {
        // IGNORED - not being used
    }

    public Task MediumReassigned(string sessionId)
    {
        // IGNORED - not being used
        return Task.CompletedTask;
    }

    public void CharacteristicValueChanged(string sessionId, string port, CharacteristicValue characteristicValue)
    {
        if (sessionId != this.sessionId || port != this.port)
        {
            return;
        }

        if (characteristicValue.ServiceUid == null)
        {
            return;
        }

        var dataArray = characteristicValue.Value;
        if (characteristicValue.CharacteristicUid == BondedDeviceInfoCharacteristics)
        {
            NotifyBondingServiceChanged(dataArray);
        }

        return;
    }

    /// <summary>
    /// Each value carries one entry: byte 0 is the device handle, byte 1 the BondedDeviceType and
    /// bytes 2 to 7 the MAC address. Any further bytes are ignored. A first byte of zero marks the
    /// end of the stream.
    /// </summary>
    private void NotifyBondingServiceChanged(byte[] value)
    {
        // Bail out if already completed
        if (streamingDevicesCompletionSources?.Task is null || streamingDevicesCompletionSources.Task.IsCompleted)
        {
            return;
        }

        if (value is null || !value.Any())
        {
            var errorMessage = "Could not add bonded device, no data recieved";
            logger.Error(errorMessage);
            streamingDevicesCompletionSources?.TrySetException(new ArgumentException(errorMessage));
            return;
        }

        // For example, [5, 1, A0, B1, C2, D3, E4, F5] adds handle 5, type value 1 and MAC A0 B1 C2
        // D3 E4 F5. An eight-byte value with handle 0 is still added before the end check below
        // completes the task, so that entry appears in the result.
        if (value.Length >= 8)
        {
            var deviceType = (BondedDeviceType)value[1];
            byte[] macAdress = new byte[6];
            Array.Copy(value, 2, macAdress, 0, 6);

            bondedDeviceInfos?.Add(new()
            {
                DeviceHandle = value[0],
                MacAddress = macAdress,
                BondedDeviceType = deviceType
            });
        }
        else if (value[0] != 0)
        {
            // A value shorter than eight bytes with a nonzero first byte faults the task with its
            // bytes in hex, such as 03-01-A0. From then on the completed-task check above drops
            // further values.
            var dataString = string.Join("-", value.Select(b => b.ToString("X2")));
            var errorMessage = $"Could not add bonded device, incomplete data recieved. Data: [{dataString}]";
            logger.Error(errorMessage);
            streamingDevicesCompletionSources?.TrySetException(new ArgumentException(errorMessage));
        }

        // Check for end of data
        if (value[0] == 0)
        {
            // A lone [0], or any value starting with 0, completes the task. ToArray copies the
            // list, so later additions do not reach the caller.
            streamingDevicesCompletionSources?.TrySetResult(bondedDeviceInfos?.ToArray());
        }
    }

    public TaskCompletionSource<BondedDeviceInfo[]> CreateStreamingDevicesCompletionSource()
    {
        // This replaces any earlier list and source, so only the newest task receives later
        // values. The previous source is left in whatever state it had.
        bondedDeviceInfos = new List<BondedDeviceInfo>();
        streamingDevicesCompletionSources = new TaskCompletionSource<BondedDeviceInfo[]>();
        return streamingDevicesCompletionSources;
    }
}
