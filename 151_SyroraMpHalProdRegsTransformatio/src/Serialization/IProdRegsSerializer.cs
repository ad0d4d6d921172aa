/*
 * Writes ProdRegs through a bit writer and reads them back; both directions take hiidProperties,
 * and reading also takes a byte length.
 */
using System.Collections.Generic;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    internal interface IProdRegsSerializer
    {
        void Serialize(IBitWriter writer, ProdRegs prodRegs, IReadOnlyDictionary<string, object> hiidProperties);
        ProdRegs Deserialize(IBitReader reader, IReadOnlyDictionary<string, object> hiidProperties, int byteLength);
    }
}
