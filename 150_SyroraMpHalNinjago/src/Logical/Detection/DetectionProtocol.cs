/*
 * Base class for detection protocols that adds medium-dependent entries to a DetectInformation
 * result after a derived class has read it. DecorateDetectInformation is the entry point. It asks
 * the medium service for the wireless flag and the medium type, and returns wired results
 * unchanged. For wireless results it adds HAL reconnection and coordinated-set entries taken from
 * the GATT service list. For HIID versions up to 3.5 it also reads three Device Information
 * strings. Every change is made on a copied dictionary that is assigned back to
 * AdditionalDetectInformation only when complete.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.Ninjago.Logical.Detection;

internal abstract class DetectionProtocol
{
    /// <summary>
    /// Used for retrieving if medium supports wireless.
    /// </summary>
    public const string SupportsWirelessKey = "SupportsWireless";

    /// <summary>
    /// Used to retrieve the programming medium type.
    /// </summary>
    public const string ProgrammingMediumTypeKey = "ProgrammingMediumType";

    /// <summary>
    /// Used for retrieving if medium supports Le Audio.
    /// </summary>
    public const string SupportLeAudioKey = "SupportsLeAudio";

    readonly string connectionId;
    readonly string port;
    readonly IMediumService mediumService;
    /// <summary>
    /// Not set here; it stays null, and logging is skipped, unless a derived constructor assigns
    /// it.
    /// </summary>
    private protected ILogger? logger;

    protected DetectionProtocol(string connectionId, string port, IMediumService mediumService)
    {
        this.connectionId = connectionId;
        this.port = port;
        this.mediumService = mediumService;
    }

    /// <summary>
    /// Decorates detectInformation with additional properties depending on the medium type.
    /// </summary>
    protected async Task<DetectInformation> DecorateDetectInformation(DetectInformation detectInformation)
    {
        // Both keys are fetched in one call, so the medium type is already at hand if the
        // older-instrument branch runs.
        var mediumProperties = await mediumService.GetMediumPropertiesAsync(connectionId, SupportsWirelessKey, ProgrammingMediumTypeKey).ConfigureAwait(false);

        mediumProperties.TryGetValue(SupportsWirelessKey, out var supportsWirelessKey);
        // A missing key or a null value counts as not wireless, so the result is returned
        // unchanged.
        var isWireless = (bool?)supportsWirelessKey?.Value ?? false;

        if (!isWireless)
            return detectInformation;

        // This runs before the version check so that the HAL entries are already in the copy that
        // the older-instrument branch starts from.
        await AddMoreAdditionalDetectInformation(detectInformation).ConfigureAwait(false);

        // Version compares component by component, and unset parts rank lowest. So 3.4 and 3.5
        // count as too old, but 3.6 does not, and neither does 3.5.0, because its build 0 ranks
        // above the unset build of 3.5. A null HiidVersion skips this branch.
        var isTooOldInstrument = detectInformation.HiidVersion is not null && detectInformation.HiidVersion <= new Version(3, 5);

        if (!isTooOldInstrument)
            return detectInformation;

        return await DecorateDetectInformationForOlderInstruments(detectInformation, mediumProperties).ConfigureAwait(false);
    }

    private async Task<DetectInformation> DecorateDetectInformationForOlderInstruments(DetectInformation detectInformation, IReadOnlyDictionary<string, MediumProperty> mediumProperties)
    {
        mediumProperties.TryGetValue(ProgrammingMediumTypeKey, out var programmingMediumType);

        // The medium type string selects the service and characteristic identifiers used for the
        // three reads below.
        var progString = (string?)programmingMediumType?.Value;

        logger?.Debug(() => "ProgrammingMediumType: " + progString + ".");

        var devInfoService = GattServices.GetDeviceInformationIdentifier(progString);

        var manufacturerName = DeviceInformationServiceCharacteristic.GetManufacturerName(progString);
        var manufacturerNameBytes = await mediumService.Gatt.ReadGattCharacteristicAsync(connectionId, port, devInfoService, manufacturerName).ConfigureAwait(false);
        // The raw characteristic bytes are decoded as UTF-8 text.
        var manufacturerNameString = Encoding.UTF8.GetString(manufacturerNameBytes);

        var modelNumberStringCh = DeviceInformationServiceCharacteristic.GetModelNumberString(progString);
        var modelNumberStringChBytes = await mediumService.Gatt.ReadGattCharacteristicAsync(connectionId, port, devInfoService, modelNumberStringCh).ConfigureAwait(false);
        var modelNumberString = Encoding.UTF8.GetString(modelNumberStringChBytes);

        var firmwareRevisionStringCh = DeviceInformationServiceCharacteristic.GetFirmwareRevisionString(progString);
        var firmwareRevisionStringBytes = await mediumService.Gatt.ReadGattCharacteristicAsync(connectionId, port, devInfoService, firmwareRevisionStringCh).ConfigureAwait(false);
        var firmwareRevisionString = Encoding.UTF8.GetString(firmwareRevisionStringBytes);

        var dictionary = GetEditableAdditionalDetectInformation(detectInformation);
        // Dictionary.Add throws if a key is already present, and this method has no catch, so that
        // exception reaches the caller.
        dictionary.Add("DIS.ManufacturerNameString", manufacturerNameString);
        dictionary.Add("DIS.ModelNumberString", modelNumberString);
        dictionary.Add("DIS.FirmwareRevisionString", firmwareRevisionString);

        detectInformation.AdditionalDetectInformation = dictionary;

        logger?.Debug(() => $"{"DIS.ManufacturerNameString"}: {manufacturerNameString}, {"DIS.ModelNumberString"}: {modelNumberString}.");

        return detectInformation;
    }

    /// <summary>
    /// Replaces a null AdditionalDetectInformation with an empty dictionary, then returns a
    /// separate copy. Callers edit the copy and assign it back, so a failure partway through leaves
    /// the stored entries as they were.
    /// </summary>
    private Dictionary<string, object> GetEditableAdditionalDetectInformation(DetectInformation detectInformation)
    {
        if (detectInformation.AdditionalDetectInformation == null)
            detectInformation.AdditionalDetectInformation = new Dictionary<string, object>();

        return detectInformation.AdditionalDetectInformation
                                .ToDictionary(prop => prop.Key,
                                              prop => prop.Value);
    }

    private async Task AddMoreAdditionalDetectInformation(DetectInformation detectInformation)
    {
        try
        {
            var editableDictionary = GetEditableAdditionalDetectInformation(detectInformation);
            var services = await mediumService.Gatt.GetGattServicesAsync(connectionId, port).ConfigureAwait(false);

            AddReconnectionStrategy(editableDictionary, services);
            AddBleCoordinatedSetSupported(editableDictionary, services);

            detectInformation.AdditionalDetectInformation = editableDictionary;
        }
        catch (Exception e)
        {
            // Any failure, including a duplicate key, is logged and swallowed here. The stored
            // dictionary keeps its previous entries, and decoration continues.
            logger?.Warn("GetGattServicesAsync failed while DecorateAdditionalDetectInformation", e);
        }
    }

    private void AddReconnectionStrategy(Dictionary<string, object> editableDictionary, string[]? services)
    {
        // If this service UUID is in the list, the value is Implicit; a null list or a missing
        // UUID gives Explicit.
        if (services is not null && services.Contains("0000FDF0-0000-1000-8000-00805F9B34FB"))
            editableDictionary.Add("HAL.ReconnectionStrategy", "Implicit");
        else
            editableDictionary.Add("HAL.ReconnectionStrategy", "Explicit");
    }

    private void AddBleCoordinatedSetSupported(Dictionary<string, object> editableDictionary, string[]? services)
    {
        // The value is stored as the string true or false, not as a boolean; a null list gives
        // false.
        if (services is not null && services.Contains("00001846-0000-1000-8000-00805F9B34FB"))
            editableDictionary.Add("HAL.BleCoordinatedSetSupported", "true");
        else
            editableDictionary.Add("HAL.BleCoordinatedSetSupported", "false");
    }
}
