/*
 * Windows native variant of the NoahLink Wireless driver facade. It adds no behaviour and passes
 * its bonding manager, enumerator factory, CPD factory provider and logger provider straight to
 * NoahLinkWirelessDriverFacadeBase.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    public class NoahLinkWirelessDriverFacadeNativeImpl : NoahLinkWirelessDriverFacadeBase
    {
        public NoahLinkWirelessDriverFacadeNativeImpl(IBondingManager bondingManager, IDeviceEnumeratorFactory deviceEnumeratorFactory, ICPDeviceFactoryProvider cPDeviceFactoryProvider, ILoggerProvider loggerProvider)
            : base(bondingManager, deviceEnumeratorFactory, cPDeviceFactoryProvider, loggerProvider)
        {
        }
    }
}
