/*
 * Windows wrapper that forwards its six dependencies (native method sets, login handler factory,
 * message handle provider, ports provider and logger provider) unchanged to the shared base class.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.MpHal.MediumService.Common.HiPro;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Windows.HiPro;

[ExcludeFromCodeCoverage]
public class HiproWrapper : HiproWrapperBase
{
    /// <summary>
    /// The body is empty, so all setup happens in the base constructor.
    /// </summary>
    public HiproWrapper(ISafeNativeMethods safeNativeMethods, ISafeFtd2xxNativeMethods safeFtd2xxNativeMethods, ILoginHandlerFactory loginHandlerFactory, IMessageHandleProvider messageHandleProvider, IPortsProvider portsProvider, ILoggerProvider loggerProvider) 
        : base(safeNativeMethods, safeFtd2xxNativeMethods, loginHandlerFactory, messageHandleProvider, portsProvider, loggerProvider)
    {
        
    }
}
