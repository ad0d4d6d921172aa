/*
 * Writes and reads the prodregs block of fitting data as a version followed by device data bytes.
 * The factory builds an internal prodregs object from the HIID properties; that object is
 * populated from or into the public ProdRegs and does the actual encoding.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.ProdRegsTransformationEngine.Extensions;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization;

internal class ProdRegsSerializer : IProdRegsSerializer
{
    private readonly IInternalProdRegsFactory internalProdRegsFactory;

    public ProdRegsSerializer(IInternalProdRegsFactory internalProdRegsFactory)
    {
        this.internalProdRegsFactory = internalProdRegsFactory ??
                                       throw new ArgumentNullException(nameof(internalProdRegsFactory));
    }

    public void Serialize(IBitWriter writer, HearingInstrumentContracts.ProdRegs prodRegs,
        IReadOnlyDictionary<string, object> hiidProperties)
    {
        ArgumentNullException.ThrowIfNull(writer);
        ArgumentNullException.ThrowIfNull(prodRegs);

        var internalProdReg = internalProdRegsFactory.Create(hiidProperties);
        internalProdReg.Populate(prodRegs);

        // The version comes first so Deserialize can read it before choosing, via the factory,
        // which internal layout to decode.
        writer.WriteVersion(internalProdReg.Version);

        var extraDeviceData = internalProdReg.ExtraPersistableDeviceData();
        writer.WriteBits(extraDeviceData, extraDeviceData.Length * 8);
    }

    public HearingInstrumentContracts.ProdRegs Deserialize(IBitReader reader,
        IReadOnlyDictionary<string, object> hiidProperties, int byteLength)
    {
        ArgumentNullException.ThrowIfNull(reader);

        var version = reader.ReadVersion();
        var internalProdReg = internalProdRegsFactory.Create(hiidProperties, version);

        // For example, a 10-byte block leaves 80 - 32 = 48 bits of payload.
        var bitsToRead = byteLength * 8 - 32; // Remove bits spend on version
        // Only payload decoding is wrapped; a failure reading the version above propagates
        // unwrapped.
        try
        {
            internalProdReg.Populate(reader.ReadBitsAsBytes(bitsToRead));

            return internalProdReg.ExtractProdRegs();
        }
        catch (Exception e)
        {
            throw new InvalidOperationException(
                $"Unable to read {byteLength} bytes from fitting data prodregs of version {version}", e);
        }
    }
}
