/*
 * Picks the device-selection serializer for a HIID version. The three serializer instances are
 * built once in the constructor, and the same instance is returned on every call for a given
 * version range, so callers share them.
 */
using Syrora.MpHal.HiidTransformationEngine;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    internal class DeviceSelectionSerializerResolver : IDeviceSelectionSerializerResolver
    {
        private readonly IDeviceSelectionSerializer selectionSerializerV1;

        private readonly IDeviceSelectionSerializer selectionSerializerV2;

        private readonly IDeviceSelectionSerializer selectionSerializerV3;

        public DeviceSelectionSerializerResolver(IHiidTransformationEngine hiidTransformationEngine, IHiidDataUpdater hiidDataUpdater)
        {
            ArgumentNullException.ThrowIfNull(hiidTransformationEngine, nameof(hiidTransformationEngine));

            selectionSerializerV1 = new DeviceSelectionSerializerV1(hiidTransformationEngine, hiidDataUpdater);
            selectionSerializerV2 = new DeviceSelectionSerializerV2(hiidTransformationEngine, hiidDataUpdater);
            selectionSerializerV3 = new DeviceSelectionSerializerV3(hiidTransformationEngine, hiidDataUpdater);
        }

        public IDeviceSelectionSerializer GetSerializer(Version hiidVersion)
        {
            // Version comparison goes field by field, so 1.9 is below 1.10 (minor 9 < 10) and gets
            // V1, 2.0 or 3.0.5 gets V2, and 3.1 or later gets V3.
            if (hiidVersion < new Version(1, 10))
            {
                return this.selectionSerializerV1;
            }
            else if (hiidVersion < new Version(3, 1))
            {
                return this.selectionSerializerV2;
            }
            else
            {
                return this.selectionSerializerV3;
            }
        }
    }
}
