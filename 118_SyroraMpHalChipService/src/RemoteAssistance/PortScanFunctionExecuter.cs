/*
 * Handles "PortDetected" by awaiting the callback's PortDetected for the package's port and
 * returning no result package.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System.Threading.Tasks;

internal class PortScanFunctionExecuter
    : IFunctionExecuter<IRemoteAssistanceHcpPortScanningCallback>
{
    public string FunctionName { get; } = "PortDetected";

    public async Task<HalFunctionPackage?> ExecuteAsync(FunctionContext context, IRemoteAssistanceHcpPortScanningCallback parameter)
    {
        await parameter.PortDetected(context.Port).ConfigureAwait(false);

        return null;
    }
}
