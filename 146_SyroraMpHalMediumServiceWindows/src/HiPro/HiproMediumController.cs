/*
 * Windows-side controller that adds nothing of its own: it hands the facade, version info and
 * logger provider straight to the shared base class.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.MpHal.MediumService.Common.HiPro;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Windows.HiPro; 

[ExcludeFromCodeCoverage]
public sealed class HiproMediumController : HiproMediumControllerBase
{
    public HiproMediumController(IHiproMediumFacade facade, IHiProVersionInfo hiProVersionInfo, ILoggerProvider loggerProvider)
        : base(facade, hiProVersionInfo, loggerProvider)
    {
    }
}
