using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    /// <summary>
    /// Picks the programmer factory of the library the enumerated programmer belongs to; without
    /// an enumerated programmer the first library's factory is used.
    /// </summary>
    public class CPDeviceFactoryProvider : ICPDeviceFactoryProvider
    {
        private readonly ILoggerProvider loggerProvider;
        private readonly ILogger<CPDeviceFactoryProvider> logger;

        public CPDeviceFactoryProvider(Microsoft.Extensions.Logging.ILoggerFactory loggerFactory, ILogger<CPDeviceFactoryProvider> logger, ILoggerProvider loggerProvider)
        {
            this.logger = logger;
            this.loggerProvider = loggerProvider;
        }

        public ICPDeviceFactory Create(IEnumeratedDeviceWrapper enumeratedDeviceWrapper)
        {
            if (enumeratedDeviceWrapper is EnumeratedDeviceNativeCPD2Impl)
            {
                logger?.Debug("Programmer of the second library generation");
                return new CPDevice2FactoryNativeImpl(loggerProvider);
            }

            return new CPDeviceFactoryNativeImpl(loggerProvider);
        }
    }
}
