/*
 * Windows native variant of the NoahLink Wireless medium controller, with no members of its own.
 * All six dependencies go unchanged to NoahLinkWirelessMediumControllerBase, which holds the
 * behaviour: the driver facade, LED controller, bonding manager, data transfer strategy factory,
 * medium upgrade factory and logger provider.
 */
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    public class NoahLinkWirelessMediumControllerNativeImpl : NoahLinkWirelessMediumControllerBase
    {
        /// <summary>
        /// Parameters are forwarded by position, so their order must match the base constructor.
        /// </summary>
        public NoahLinkWirelessMediumControllerNativeImpl(INoahLinkWirelessDriverFacade noahLinkWirelessDriverFacade,
                                                          ILedController ledController,
                                                          IBondingManager bondingManager,
                                                          IDataTransferStrategyFactory dataTransferStrategyFactory,
                                                          IMediumUpgradeFactory mediumUpgradeFactory,
                                                          ILoggerProvider loggerProvider)
            : base(noahLinkWirelessDriverFacade,
                   ledController,
                   bondingManager,
                   dataTransferStrategyFactory,
                   mediumUpgradeFactory,
                   loggerProvider)
        {
        }
    }
}
