/*
 * Receives chip callbacks for one session and port and turns characteristic value notifications
 * into typed events for a legacy remote-control event handler. CharacteristicValueChanged drops
 * notifications for other sessions or ports and those without a service UID, then dispatches on
 * the characteristic UID to a private Notify method. Each Notify method parses the raw bytes with
 * a matching command-data parser and passes the result, with the stored session and port, to the
 * handler. The other interface callbacks do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HearingInstrumentCore;
using Syrora.MpHal.LoggingInterface;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.LegacyRemoteControlManager;

/// <summary>
/// Each instance is bound to a single session and port pair fixed at construction and forwards only
/// that pair's notifications.
/// </summary>
internal class GalmeriaHiServiceChipCallbacks : IChipCallbacks
{
    /// <summary>
    /// These fields are the filter applied to incoming callbacks and the identity attached to every
    /// event sent to the handler.
    /// </summary>
    private readonly string sessionId;
    private readonly string port;
    /// <summary>
    /// The logger may be null; every log call uses the null-conditional operator, so logging is
    /// simply skipped.
    /// </summary>
    private readonly ILogger logger;
    private readonly ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler;

    public GalmeriaHiServiceChipCallbacks(string sessionId, string port, ILogger logger, ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler)
    {
        this.sessionId = sessionId;
        this.port = port;
        this.logger = logger;
        this.legacyRemoteControlEventCallbackHandler = legacyRemoteControlEventCallbackHandler;
    }

    /// <summary>
    /// Connection, error, communication-state, program, BLE and generic event callbacks are
    /// accepted but ignored; only characteristic value changes reach the handler.
    /// </summary>
    public void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState)
    {
        
    }

    public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable,
        AdditionalErrorInformation additionalErrorInformation)
    {
    }

    public void CommunicationStatesChanged(string sessionId, string port, CommunicationStates communicationStates)
    {
        
    }

    public void ProgramChanged(string sessionId, string port, string program)
    {
        
    }

    public void BleConnectionStateChanged(string sessionId, string port, bool connected)
    {
    }

    public void BleBondingStateChanged(string sessionId, string port, ChipBluetoothBond bluetoothBond)
    {
    }

    public void EventReceived(string sessionId, string port, int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object> output)
    {
    }

    /// <summary>
    /// Returns an already completed task, so a caller awaiting it continues at once.
    /// </summary>
    public Task MediumReassigned(string sessionId)
    {
        return Task.CompletedTask;
    }

    private void NotifyStreamingStateChanged(byte[] value)
    {
        var streamingState = StreamingStateCommandData.FromCharacteristicData(value);
        legacyRemoteControlEventCallbackHandler.StreamingStateChanged(sessionId, port, streamingState);
    }

    /// <summary>
    /// The same raw volume format is parsed for all three volume characteristics; the source tag is
    /// kept with the parsed value.
    /// </summary>
    private void NotifyVolumeChanged(byte[] rawVolume, VolumeSource volumeSource)
    {
        var dimmerValue = VolumeCommandData.FromCharacteristicData(rawVolume, volumeSource);
        legacyRemoteControlEventCallbackHandler.VolumeChanged(sessionId, port, dimmerValue);
    }

    private void NotifyEqualizerSettingsChanged(byte[] value)
    {
        // A value shorter than 8 bytes is logged and dropped, so neither attenuation nor band
        // gains are reported; for example a 6-byte value yields no handler calls.
        if (value.Length < 8)
        {
            logger?.Debug($"EqualizerSettings has changed but have invalid length, expected: {8} actual: {value.Length}");
            return;
        }
        
        // Tinnitus attenuation and streaming band gains are both parsed from the same buffer, and
        // attenuation is reported first.
        var tinnitusBandAttenuation = TinnitusBandAttenuationCommandData.FromCharacteristicData(value);
        legacyRemoteControlEventCallbackHandler.TinnitusBandAttenuationChanged(sessionId, port, tinnitusBandAttenuation);
        
        var streamingBandGains = StreamingBandGainsCommandData.FromCharacteristicData(value);
        // Band gains are forwarded only when the parser returns at least one entry; an empty
        // result raises no event.
        if (streamingBandGains.Any())
        {
            legacyRemoteControlEventCallbackHandler.StreamingBandGainsChanged(sessionId, port, streamingBandGains);
        }
    }

    /// <summary>
    /// One characteristic carries two settings, so a single notification raises both a tinnitus
    /// modulation and a noise suppression event, in that order.
    /// </summary>
    private void NotifyMakeAudibleChanged(byte[] value)
    {
        var tinnitusModulation = TinnitusModulationCommandData.FromCharacteristicData(value);
        legacyRemoteControlEventCallbackHandler.TinnitusModulationChanged(sessionId, port, tinnitusModulation);

        var noiseSuppression = NoiseSuppressionCommandData.FromCharacteristicData(value);
        legacyRemoteControlEventCallbackHandler.NoiseSuppressionBoostChanged(sessionId, port, noiseSuppression);
    }

    private void NotifyProgramInfoChanged(byte[] value)
    {
        var changeSource = ProgramInfoVersionCommandData.FromCharacteristicData(value);
        legacyRemoteControlEventCallbackHandler.ProgramInfoVersionChanged(sessionId, port, changeSource);
    }

    private void NotifyBatteryInfoChanged(byte[] value)
    {
        var batteryInfo = BatteryInfoCommandData.FromCharacteristicData(value);
        legacyRemoteControlEventCallbackHandler.BatteryInfoChanged(sessionId, port, batteryInfo);
    }

    private void NotifyVolumeRangesChanged(byte[] value)
    {
        var volumeRanges = VolumeRangesCommandData.FromCharacteristicData(value);
        legacyRemoteControlEventCallbackHandler.VolumeRangesChanged(sessionId, port, volumeRanges);
    }

    private void NotifyProgramChanged(byte[] value)
    {
        // Precondition: the value holds at least one byte; only the first byte is passed as the
        // program, and any further bytes are ignored.
        legacyRemoteControlEventCallbackHandler.ProgramChanged(sessionId, port, value[0]);
    }

    private void NotifyHearingEnvironmentChanged(byte[] value)
    {
        // Parsing and notifying the handler are left to the HearingEnvironment helper, which
        // receives the raw bytes.
        HearingEnvironment.NotifySubscriber(legacyRemoteControlEventCallbackHandler, sessionId, port, value);
    }

    /// <summary>
    /// The parameters shadow the fields of the same names, so the filter below compares them
    /// through this.
    /// </summary>
    public void CharacteristicValueChanged(string sessionId, string port, CharacteristicValue characteristicValue)
    {
        // A mismatch on either session or port ends processing silently, without logging.
        if (sessionId != this.sessionId || port != this.port)
        {
            return;
        }

        // A notification without a service UID is logged at debug level and ignored, even when its
        // characteristic UID would match a case below.
        if (characteristicValue.ServiceUid == null)
        {
            logger?.Debug(() => $"Notification for {sessionId}, {port} is ignored due to {characteristicValue.ServiceUid} is null");
            return;
        }

        var value = characteristicValue.Value;

        // Matching is an exact, case-sensitive string comparison on the characteristic UID, so a
        // UID in another letter case falls to the default branch.
        switch (characteristicValue.CharacteristicUid)
        {
            case "535442F7-0FF7-4FEC-9780-742F3EB00EDA":
                NotifyProgramChanged(value);
                break;
            
            case "1454E9D6-F658-4190-8589-22AA9E3021EB":
                // Three characteristics share one volume parser; only the VolumeSource passed
                // along tells the listener whether the main, the streaming or the tinnitus volume
                // changed.
                NotifyVolumeChanged(value, VolumeSource.Main);
                break;
            
            case "50632720-4C0F-4BC4-960A-2404BDFDFBCA":
                NotifyVolumeChanged(value, VolumeSource.Streaming);
                break;
            
            case "E5892EBE-97D0-4F97-8F8E-CB85D16A4CC1":
                NotifyVolumeChanged(value, VolumeSource.Tinnitus);
                break;
            
            case "58BBCCC5-5A57-4E00-98D5-18C6A0408DFD":
                NotifyVolumeRangesChanged(value);
                break;
            
            case "D5D0AFFB-35B8-4FDC-A50B-F777C90293B8":
                NotifyBatteryInfoChanged(value);
                break;
            
            case "42E940EF-98C8-4CCD-A557-30425295AF89":
                NotifyProgramInfoChanged(value);
                break;
            
            case "9215A295-B813-483F-9F85-B700D0B7BC75":
                NotifyMakeAudibleChanged(value);
                break;
            
            case "60415E72-C345-417A-BB2B-BBBA95B2C9A3":
                NotifyEqualizerSettingsChanged(value);
                break;
            
            case "D01AB591-D282-4EF5-B83B-538E0BF32D85":
                NotifyStreamingStateChanged(value);
                break;
            
            case "6E557876-CCC4-40E0-8C2D-651542C5AD3D":
                NotifyHearingEnvironmentChanged(value);
                break;
            
            default:
                // An unknown characteristic UID is logged as a warning and otherwise ignored; no
                // handler method is called.
                logger?.Warn("CharacteristicValueChanged received but value: " + characteristicValue.CharacteristicUid + " isn't handled");
                break;
        }
    }
}
