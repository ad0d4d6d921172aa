/*
 * Windows native LED controller that adds no behavior and passes the driver facade and logger
 * provider unchanged to LedControllerBase.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl;

internal class LedControllerNativeImpl : LedControllerBase
{
    public LedControllerNativeImpl(INoahLinkWirelessDriverFacade driverFacade, ILoggerProvider loggerProvider) : base(driverFacade, loggerProvider)
    {
    }
}
