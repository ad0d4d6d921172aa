/*
 * Builds a LoginHandler that only stores the given wrapper and message handle provider without
 * calling either.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro
{
    internal class LoginHandlerFactory : ILoginHandlerFactory
    {
        public ILoginHandler Create(IHiproWrapper hiproWrapper, IMessageHandleProvider messageHandleProvider)
        {
            return new LoginHandler(hiproWrapper, messageHandleProvider);
        }
    }
}
