/*
 * Hands out the interceptor array it was built with; the same array instance is returned on every
 * call, not a copy.
 */
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class HiCommandInterceptorProvider : IHICommandInterceptorProvider
    {
        private readonly IHICommandInterceptor[] interceptors;

        public HiCommandInterceptorProvider(IHICommandInterceptor[] interceptors)
        {
            this.interceptors = interceptors;
        }

        public IHICommandInterceptor[] GetHICommandInterceptors()
        {
            return this.interceptors;
        }
    }
}
