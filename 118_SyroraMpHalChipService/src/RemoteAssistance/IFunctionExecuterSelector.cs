/*
 * Picks the executer for an incoming function package; it is contravariant in its parameter type.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    internal interface IFunctionExecuterSelector<in TParameter>
    {
        IFunctionExecuter<TParameter> GetFunctionExecuter(HalFunctionPackage functionPackage);
    }
}
