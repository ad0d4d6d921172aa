using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    /// <summary>
    /// Interceptor to be executed after an HI command has been executed.
    /// </summary>
    public interface IHICommandResultDecodingInterceptor : IHICommandInterceptor
    {
        /// <summary>
        /// Executes after execution of a HI Command. 
        /// </summary>
        /// <param name="command">HI command that was just executed with result values</param>
        /// <returns></returns>
        Task Execute(IHICommand command);
    }
}
