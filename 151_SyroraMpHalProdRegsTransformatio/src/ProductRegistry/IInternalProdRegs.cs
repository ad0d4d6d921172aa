/*
 * Versioned registry that can be filled from a ProdRegs object or from serialized bytes, and can
 * then be validated, extracted back or read through a value lookup.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    internal interface IInternalProdRegs
    {
        Version Version { get; }
        void Populate(ProdRegs prodRegs);
        void Populate(IEnumerable<byte> serializedData);
        ProdRegs ExtractProdRegs();
        byte[] ExtraPersistableDeviceData();
        void Validate();
        IValueLookup GetValueLookup();
    }
}
