/*
 * Writes HiidData through a bit writer and reads it back given its byte length, hiidVersion and
 * esPlatformTargetUid.
 */
using System;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    internal interface IDeviceSelectionSerializer
    {
        void Serialize(IBitWriter writer, HiidData hiidData, int esPlatformTargetUid);
        HiidData Deserialize(IBitReader reader, int byteLength, Version hiidVersion, int esPlatformTargetUid);
    }
}
