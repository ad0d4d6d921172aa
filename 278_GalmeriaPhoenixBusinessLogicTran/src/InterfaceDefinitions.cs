/*
 * Declares the two services the transformation engine depends on: one normalizes a DeviceData
 * object and returns nothing, the other answers whether it is valid.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    public interface IDeviceDataNormalization
    {
        void Normalize(DeviceData deviceData);
    }

    internal interface IDeviceDataValidator
    {
        bool AreDataValid(DeviceData deviceData);
    }
}
