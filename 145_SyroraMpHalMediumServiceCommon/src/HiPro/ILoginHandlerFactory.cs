/*
 * Creates a login handler bound to a wrapper and to the provider of its message handle.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro;

public interface ILoginHandlerFactory
{
    ILoginHandler Create(IHiproWrapper hiproWrapper, IMessageHandleProvider messageHandleProvider);
}
