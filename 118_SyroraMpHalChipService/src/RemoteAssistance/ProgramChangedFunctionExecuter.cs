/*
 * Forwards a "ProgramChanged" message by raising the publisher's program-changed event for the
 * port. It completes synchronously with a null result.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System.Linq;
using System.Threading.Tasks;

internal class ProgramChangedFunctionExecuter
    : IFunctionExecuter<IRemoteAssistanceHcpPublisher>
{
    public Task<HalFunctionPackage?> ExecuteAsync(FunctionContext context, IRemoteAssistanceHcpPublisher parameter)
    {
        // Single() throws unless exactly one string argument is present; its value may still be
        // null.
        var argsProgram = context.Arguments
                                 .OfType<StringFunctionArgument>()
                                 .Select(a => a.Value)
                                 .Single();

        parameter.RaiseProgramChangedEvent(context.Port, argsProgram);

        return Task.FromResult<HalFunctionPackage?>(null);
    }

    public string FunctionName { get; } = "ProgramChanged";
}
