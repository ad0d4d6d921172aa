/*
 * Adapts the shared HiPro medium facade for Windows by handing the single-thread executer factory,
 * wrapper, COM-port lock factory, ports provider, version info and logger provider unchanged to
 * HiproMediumFacadeBase, adding no members of its own.
 */
using Syrora.MpHal.MediumService.Common.HiPro;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Windows.HiPro
{
    class HiproMediumFacade : HiproMediumFacadeBase
    {
        internal HiproMediumFacade( ISingleThreadExecuterFactory singleThreadExecuterFactory,
                                    IHiproWrapper hiproWrapper,
                                    ILockCOMPortFactory lockCOMPortFactory,
                                    IPortsProvider portsProvider,
                                    IHiProVersionInfo hiProVersionInfo,
                                    ILoggerProvider loggerProvider)
                :   base(   singleThreadExecuterFactory,  hiproWrapper, lockCOMPortFactory, portsProvider, hiProVersionInfo, loggerProvider )
        {
        }

    }
}
