/*
 * Handles "RemoveDetectedInstrument" by asking the session state to remove the detected instrument
 * on the package's port. It returns null, so no result package is sent.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System.Threading.Tasks;

internal class RemoveDetectedInstrumentFunctionExecuter : IFunctionExecuter<IRemoteAssistanceEndUserTransport>
{
    public string FunctionName { get; } = "RemoveDetectedInstrument";

    public async Task<HalFunctionPackage?> ExecuteAsync(
        FunctionContext context,
        IRemoteAssistanceEndUserTransport parameter)
    {
        await parameter.SessionState.RemoveDetectedInstrumentAsync(context.Port).ConfigureAwait(false);

        return null;
    }
}
