/*
 * Turns chip notifications for one session and port into battery-level events.
 * CharacteristicValueChanged drops callbacks for any other pair, then forwards the first byte of a
 * battery-level characteristic value to the handler as a BatteryInfo. Every other callback does
 * nothing, so this object only reacts to characteristic changes once it has been subscribed with
 * the chip service.
 */
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.LegacyRemoteControlManager;

public class BatteryServiceChipCallbacks : IChipCallbacks
{
    /// <summary>
    /// The session and port fixed at construction; incoming arguments are compared against them
    /// with ordinal string equality, so casing must match exactly.
    /// </summary>
    private readonly string sessionId;
    private readonly string port;
    private readonly ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler;

    public BatteryServiceChipCallbacks(string sessionId, string port, ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler)
    {
        this.sessionId = sessionId;
        this.port = port;
        this.legacyRemoteControlEventCallbackHandler = legacyRemoteControlEventCallbackHandler;
    }

    public void CharacteristicValueChanged(string sessionId, string port, CharacteristicValue characteristicValue)
    {
        if (sessionId != this.sessionId || port != this.port)
        {
            return;
        }

        // A null value or a null ServiceUid ends the call silently; only the characteristic
        // identifier is matched below.
        if (characteristicValue?.ServiceUid is null)
        {
            return;
        }

        // Both the full 128-bit form and the short 16-bit form are accepted because
        // BatteryServiceClient may subscribe with either, falling back to the short form when the
        // full one is refused.
        if (characteristicValue.CharacteristicUid == "00002A19-0000-1000-8000-00805F9B34FB" ||
            characteristicValue.CharacteristicUid == "2A19")
        {
            // Only byte 0 of Value becomes the level; an empty Value throws
            // IndexOutOfRangeException here.
            var batteryInfo = new BatteryInfo
            {
                Level = characteristicValue.Value[0]
            };

            this.legacyRemoteControlEventCallbackHandler.BatteryInfoChanged(this.sessionId, this.port, batteryInfo);
        }
    }

    public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable, AdditionalErrorInformation additionalErrorInformation) { }
    public void CommunicationStatesChanged(string sessionId, string port, CommunicationStates communicationStates) { }
    public void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState) { }
    public void ProgramChanged(string sessionId, string port, string program) { }
    public void BleConnectionStateChanged(string sessionId, string port, bool connected) { }
    public void BleBondingStateChanged(string sessionId, string port, ChipBluetoothBond bluetoothBond) { }
    public void EventReceived(string sessionId, string port, int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object> output) { }

    /// <summary>
    /// Returns an already completed task, so awaiting callers continue at once.
    /// </summary>
    public Task MediumReassigned(string sessionId) => Task.CompletedTask;
}
