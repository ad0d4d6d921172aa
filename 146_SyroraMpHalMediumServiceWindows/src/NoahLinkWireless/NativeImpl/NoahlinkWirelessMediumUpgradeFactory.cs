/*
 * Chooses which firmware upgrade implementation to build from the version the driver facade
 * reports for the programming device. The check runs on each Create call, so the choice follows
 * whichever device the facade currently reports.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless;
using System;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    public class NoahlinkWirelessMediumUpgradeFactory : IMediumUpgradeFactory
    {
        /// <summary>
        /// Boundary between the two upgrades: 2.9 is below 3.0 and gets the .upd upgrade, while 3.0
        /// and above get the .img upgrade. A null current version also compares as below 3.0.
        /// </summary>
        private readonly Version noahlinkWireless2MinFwVersion = new(3, 0);
        private ILoggerProvider loggerProvider;
        private INoahLinkWirelessDriverFacade noahLinkWirelessDriverFacade;

        public NoahlinkWirelessMediumUpgradeFactory(INoahLinkWirelessDriverFacade noahLinkWirelessDriverFacade, ILoggerProvider loggerProvider)
        {
            this.noahLinkWirelessDriverFacade = noahLinkWirelessDriverFacade;
            this.loggerProvider = loggerProvider;
        }

        public IMediumUpgrade Create()
        {
            if (noahLinkWirelessDriverFacade.ProgrammingDeviceInformation.FirmwareVersionNumber < noahlinkWireless2MinFwVersion)
            {
                return new NoahlinkWireless1MediumUpgrade(noahLinkWirelessDriverFacade, loggerProvider);
            }
            else
            {
                return new NoahlinkWireless2MediumUpgrade(noahLinkWirelessDriverFacade, loggerProvider);
            }
        }
    }
}
