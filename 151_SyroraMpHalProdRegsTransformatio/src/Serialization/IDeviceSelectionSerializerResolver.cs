/*
 * Returns the device selection serializer that matches a given fitting data version.
 */
using System;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    internal interface IDeviceSelectionSerializerResolver
    {
        IDeviceSelectionSerializer GetSerializer(Version fittingDataVersion);
    }
}
