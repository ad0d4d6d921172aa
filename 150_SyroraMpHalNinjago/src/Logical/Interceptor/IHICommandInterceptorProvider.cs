namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    /// <summary>
    /// Supplies interceptors. Each one names, through CommandName, the command it applies to.
    /// </summary>
    public interface IHICommandInterceptorProvider
    {
        /// <summary>
        /// Gets an array of IHICommandInterceptors. 
        /// </summary>
        /// <returns></returns>
        IHICommandInterceptor[] GetHICommandInterceptors();
    }
}
