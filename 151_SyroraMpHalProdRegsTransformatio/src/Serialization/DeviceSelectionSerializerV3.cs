/*
 * Converts the device selection part of fitting data between HiidData and six consecutive 8-bit
 * fields, 48 bits in all, with the transformation engine mapping between HiidData and the named
 * chip parameters. Serialize writes the fields in the order of the bit map below, and Deserialize
 * must read them in that same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HiidTransformationEngine;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization;

internal class DeviceSelectionSerializerV3 : IDeviceSelectionSerializer
{
    private readonly IHiidTransformationEngine hiidTransformationEngine;
    private readonly IHiidDataUpdater hiidDataUpdater;

    public DeviceSelectionSerializerV3(IHiidTransformationEngine hiidTransformationEngine, IHiidDataUpdater hiidDataUpdater)
    {
        ArgumentNullException.ThrowIfNull(hiidTransformationEngine);
        this.hiidTransformationEngine = hiidTransformationEngine;
        this.hiidDataUpdater = hiidDataUpdater;
    }

    public void Serialize(IBitWriter writer, HiidData hiidData, int esPlatformTargetUid)
    {
        ArgumentNullException.ThrowIfNull(writer);
        ArgumentNullException.ThrowIfNull(hiidData);
        /////////////////////////////////////////////////////////////////////////////////
        // Bit 0: EIM_EarPiece
        // Bit 8: EIM_Hook
        // Bit 16: EIM_Vent
        // Bit 24: EIM_Tubing
        // Bit 32: FittingLevelAcoustics
        // Bit 40: FittedSide
        /////////////////////////////////////////////////////////////////////////////////
        var chipParameters = hiidTransformationEngine.TransformToChip(hiidData, esPlatformTargetUid)
            .ToDictionary(p => p.Name, p => p.Value);

        // Each value is unboxed as int, so a missing name or a non-int value throws; for example,
        // values 1, 2, 3, 4, 5 and 0 for the six names land at bits 0, 8, 16, 24, 32 and 40.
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

        var fittedSide = chipParameters["hiid_pack.application_staging_xble.FittedSide"];
        writer.WriteBits((int)fittedSide, 8);
    }

    /// <summary>
    /// Reads the six bytes back in write order and hands them, under their chip names, to the
    /// engine with the caller's HIID version; the engine's result is returned as is, with no extra
    /// properties added.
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

            var fittedSide = (int)reader.ReadBitsAsLong(8);

            var deviceSelectionProperties = new Dictionary<string, object>
            {
                ["hiid_pack.eim_data_xble.EarPiece"] = earPiece,
                ["hiid_pack.eim_data_xble.Hook"] = hook,
                ["hiid_pack.eim_data_xble.Vent"] = vent,
                ["hiid_pack.eim_data_xble.Tubing"] = tubing,
                ["hiid_pack.eim_data_xble.FittingLevelAcoustics"] = floss,
                ["hiid_pack.application_staging_xble.FittedSide"] = fittedSide,
            };

            var hiidData = hiidTransformationEngine.TransformToHiidData(hiidVersion, deviceSelectionProperties, esPlatformTargetUid);

            return hiidData;
        }
        catch (Exception e)
        {
            // Any read or transform failure surfaces as InvalidOperationException carrying the
            // cause; byteLength serves only this message.
            throw new InvalidOperationException($"Unable to read {byteLength} bytes from fitting data device selection", e);
        }
    }
}
