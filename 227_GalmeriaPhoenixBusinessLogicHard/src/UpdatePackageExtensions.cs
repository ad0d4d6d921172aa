/*
 * Converts a business-logic update package to the hardware form by copying six properties
 * unchanged: driver bytes, driver route, firmware image, magic word, update id and vent. A
 * property added to either type must be added here.
 */
using Syrora.MpHal.DeviceUpdateManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class UpdatePackageExtensions
    {
        internal static UpdatePackage ToHalType(
            this Galmeria.Phoenix.BusinessLogic.DeviceUpdate.UpdatePackage updatePackage)
        {
            return new UpdatePackage
                       {
                           DriverBytes = updatePackage.DriverBytes,
                           DriverRoute = updatePackage.DriverRoute,
                           FirmwareImage = updatePackage.FirmwareImage,
                           MagicWord = updatePackage.MagicWord,
                           UpdateId = updatePackage.UpdateId,
                           Vent = updatePackage.Vent
                       };
        }
    }
}
