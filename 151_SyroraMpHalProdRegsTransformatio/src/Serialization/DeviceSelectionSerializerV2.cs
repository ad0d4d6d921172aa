/*
 * Converts the device selection part of fitting data between HiidData and a fixed bit layout.
 * Serialize sends the HiidData through the transformation engine to get the six 8-bit acoustic and
 * side fields as chip parameters, then writes the password, expiry, gain reduction, serial
 * numbers, app version and device name straight from HiidData properties. Deserialize reads the
 * same fields in the same order, rebuilds HiidData from the six chip fields via the engine, and
 * adds the rest to a copy. Both methods must stay in step field by field, since nothing in the
 * stream marks where a field begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.ProdRegsTransformationEngine.Extensions;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization;

internal class DeviceSelectionSerializerV2 : IDeviceSelectionSerializer
{
    private readonly IHiidTransformationEngine hiidTransformationEngine;
    private readonly IHiidDataUpdater hiidDataUpdater;

    public DeviceSelectionSerializerV2(IHiidTransformationEngine hiidTransformationEngine, IHiidDataUpdater hiidDataUpdater)
    {
        ArgumentNullException.ThrowIfNull(hiidTransformationEngine);
        this.hiidTransformationEngine = hiidTransformationEngine;
        this.hiidDataUpdater = hiidDataUpdater;
    }

    public void Serialize(IBitWriter writer, HiidData hiidData, int esPlatformTargetUid)
    {
        ArgumentNullException.ThrowIfNull(writer);
        ArgumentNullException.ThrowIfNull(hiidData);
        // Chip parameters are keyed by name; ToDictionary throws if the engine returns two with
        // the same name, and each lookup below throws if its name is missing or its value is not a
        // boxed int.
        var chipParameters = hiidTransformationEngine.TransformToChip(hiidData, esPlatformTargetUid)
            .ToDictionary(p => p.Name, p => p.Value);

        var earPiece = (int)chipParameters["hiid_pack.eim_data_xble.EarPiece"];
        writer.WriteBits(earPiece, 8);

        var hook = (int)chipParameters["hiid_pack.eim_data_xble.Hook"];
        writer.WriteBits(hook, 8);

        var vent = (int)chipParameters["hiid_pack.eim_data_xble.Vent"];
        writer.WriteBits(vent, 8);

        var tubing = (int)chipParameters["hiid_pack.eim_data_xble.Tubing"];
        writer.WriteBits(tubing, 8);

        var floss = (int)chipParameters["hiid_pack.eim_data_xble.FittingLevelAcoustics"];
        writer.WriteBits(floss, 8);

        // The length goes into a 4-bit field, ahead of a fixed block of eight 4-bit slots.
        var password = hiidDataUpdater.GetPropertyOrFail<string>(hiidData, "HIID.ApplicationStagingInfo.FittingPassword");
        var passwordLength = password.Length;
        writer.WriteBits(passwordLength, 4);

        // Pads the password to eight characters with '0' characters, since Repeat of the int 0 is
        // concatenated as text; for example "1234" becomes "12340000". A password longer than
        // eight makes the count negative and Enumerable.Repeat throws.
        password += string.Concat(Enumerable.Repeat(0, 8 - passwordLength));
        foreach (var c in password)
        {
            writer.WriteBits(c, 4);
        }

        // The expiry is stored as its full 64-bit tick count; Deserialize rebuilds it with new
        // DateTime(ticks).
        writer.WriteBits(hiidDataUpdater.GetPropertyOrFail<DateTime>(hiidData, "HIID.ApplicationStagingInfo.FittingPasswordExpiryDate").Ticks, 64);

        var fittedSide = chipParameters["hiid_pack.application_staging_xble.FittedSide"];
        writer.WriteBits((int)fittedSide, 8);

        var gainReduction = hiidDataUpdater.GetPropertyOrFail<int>(hiidData, "HIID.EIMProductModelKey.GainReduction");
        writer.WriteBits(gainReduction, 8);

        var companionSerialNumber = hiidDataUpdater.GetPropertyOrFail<string>(hiidData, "HIID.SerialNumbers.companion_serial_number");
        writer.WriteUtf8String(companionSerialNumber, 9);

        // Unlike the neighbouring fields, the version and device name are cast straight from
        // Properties rather than fetched through hiidDataUpdater.
        var fittingAppVersion = (Version)hiidData.Properties["HIID.ApplicationStagingInfo.FittingApplicationMinimumVersion"];
        writer.WriteVersion(fittingAppVersion);

        var gapDeviceName = (string)hiidData.Properties["HIID.Wireless.gap_device_name"];
        writer.WriteUtf8String(gapDeviceName, 22);

        // The this-device ID is written before the other-device ID; Deserialize reads them back in
        // that order under the same keys.
        var thisDeviceSerialNumber = hiidDataUpdater.GetPropertyOrFail<string>(hiidData, "HIID.SerialNumbers.this_device_companion_id");
        var otherDeviceCompanionId = hiidDataUpdater.GetPropertyOrFail<string>(hiidData, "HIID.SerialNumbers.other_device_companion_id");
        writer.WriteUtf8String(thisDeviceSerialNumber, 9);
        writer.WriteUtf8String(otherDeviceCompanionId, 9);
    }

    /// <summary>
    /// byteLength is used only in the error message; any failure while reading or transforming is
    /// rethrown as InvalidOperationException wrapping the cause.
    /// </summary>
    public HiidData Deserialize(IBitReader reader, int byteLength, Version hiidVersion, int esPlatformTargetUid)
    {
        ArgumentNullException.ThrowIfNull(reader);
        try
        {
            var earPiece = (int)reader.ReadBitsAsLong(8);
            var hook = (int)reader.ReadBitsAsLong(8);
            var vent = (int)reader.ReadBitsAsLong(8);
            var tubing = (int)reader.ReadBitsAsLong(8);
            var floss = (int)reader.ReadBitsAsLong(8);

            var passwordLength = reader.ReadBitsAsLong(4);

            var passwordChars = new List<int>(8);
            for (int i = 0; i < 8; i++)
            {
                passwordChars.Add((int)reader.ReadBitsAsLong(4));
            }
            // Take is lazy and keeps the first passwordLength values; each is later joined as
            // decimal text, and a length above eight just yields all eight.
            var password = passwordChars.Take((int)passwordLength);

            var expiryDate = reader.ReadBitsAsLong(64);

            var fittedSide = (int)reader.ReadBitsAsLong(8);

            var gainReduction = (int)reader.ReadBitsAsLong(8);

            var companionSerialNumber = reader.ReadUtf8String(9);

            var fittingAppVersion = reader.ReadVersion();

            var gapDeviceName = reader.ReadUtf8String(22);

            var thisDeviceSerialNumber = reader.ReadUtf8String(9);
            var otherDeviceSerialNumber = reader.ReadUtf8String(9);

            var deviceSelectionProperties = new Dictionary<string, object>
            {
                ["hiid_pack.eim_data_xble.EarPiece"] = earPiece,
                ["hiid_pack.eim_data_xble.Hook"] = hook,
                ["hiid_pack.eim_data_xble.Vent"] = vent,
                ["hiid_pack.eim_data_xble.Tubing"] = tubing,
                ["hiid_pack.eim_data_xble.FittingLevelAcoustics"] = floss,
                ["hiid_pack.application_staging_xble.FittedSide"] = fittedSide,
            };
            // Only the six chip fields pass through the engine, with the caller's HIID version;
            // the remaining values never reach it.
            var hiidData = hiidTransformationEngine.TransformToHiidData(hiidVersion, deviceSelectionProperties, esPlatformTargetUid);

            // The extra properties go into a copy of the transformed properties, and a new
            // HiidData pairs that copy with the engine's version.
            var extraHiidProperties = hiidData.DeepCopyHiid();
            extraHiidProperties["HIID.ApplicationStagingInfo.FittingPassword"] = string.Concat(password);
            extraHiidProperties["HIID.ApplicationStagingInfo.FittingPasswordExpiryDate"] = new DateTime(expiryDate);
            extraHiidProperties["HIID.EIMProductModelKey.GainReduction"] = gainReduction;
            extraHiidProperties["HIID.ApplicationStagingInfo.FittingApplicationMinimumVersion"] = fittingAppVersion;
            extraHiidProperties["HIID.SerialNumbers.companion_serial_number"] = companionSerialNumber;
            extraHiidProperties["HIID.Wireless.gap_device_name"] = gapDeviceName;
            extraHiidProperties["HIID.SerialNumbers.this_device_companion_id"] = thisDeviceSerialNumber;
            extraHiidProperties["HIID.SerialNumbers.other_device_companion_id"] = otherDeviceSerialNumber;

            var result = new HiidData
            {
                Version = hiidData.Version,
                Properties = extraHiidProperties
            };

            return result;
        }
        catch (Exception e)
        {
            throw new InvalidOperationException($"Unable to read {byteLength} bytes from fitting data device selection", e);
        }
    }
}
