/*
 * Converts DeviceData to bytes and back; reading also needs hipcConfiguration and hiidVersion, and
 * both directions take esPlatformTargetUid.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    internal interface IDeviceDataSerializer
    {
        byte[] Serialize(DeviceData data, int esPlatformTargetUid);
        DeviceData Deserialize(IReadOnlyDictionary<string, object> hipcConfiguration, IEnumerable<byte> data, Version hiidVersion, int esPlatformTargetUid);
    }
}
