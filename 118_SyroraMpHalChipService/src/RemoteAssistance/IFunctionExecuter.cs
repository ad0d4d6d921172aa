/*
 * A named executer that takes a context and a typed parameter and asynchronously yields a
 * HalFunctionPackage; it is contravariant in its parameter type.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    internal interface IFunctionExecuter<in TParameter>
    {
        string FunctionName { get; }
        Task<HalFunctionPackage> ExecuteAsync(FunctionContext context, TParameter parameter);
    }
}
