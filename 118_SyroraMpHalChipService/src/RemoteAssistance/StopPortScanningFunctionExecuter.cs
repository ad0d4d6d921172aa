/*
 * Handles the remote StopPortScanningAsync call by stopping port scanning on the end-user session
 * and returning null, so no reply package is produced.
 */
using System.Threading.Tasks;
using Syrora.MpHal.Ninjago;

namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    internal class StopPortScanningFunctionExecuter : IFunctionExecuter<IRemoteAssistanceEndUserTransport>
    {

        public async Task<HalFunctionPackage> ExecuteAsync(FunctionContext context, IRemoteAssistanceEndUserTransport parameter)
        {
            await parameter.SessionState.StopPortScanningAsync().ConfigureAwait(false);

            return null;
        }

        public string FunctionName { get; } = nameof(IInstrumentDiscovery.StopPortScanningAsync);
    }
}
