/*
 * Creates a FastChangingBatteryInfo from a device service operation; implementations decide how
 * the operation's output is read.
 */
using Syrora.MpHal.MfDServiceManager;
using Galmeria.Phoenix.BusinessLogic.Utility;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public interface IBatteryInfoFactory
    {
        FastChangingBatteryInfo CreateFastChangingBatteryInfo(IMfDServiceOperation operation);
    }
}
