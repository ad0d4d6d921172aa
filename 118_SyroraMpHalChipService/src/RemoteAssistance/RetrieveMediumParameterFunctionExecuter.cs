/*
 * Handles "RetrieveMediumParameterAsync" by fetching medium parameters from the session state. It
 * returns them in a new package carrying this executer's name and the request's port.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System.Threading.Tasks;

internal class RetrieveMediumParameterFunctionExecuter : IFunctionExecuter<IRemoteAssistanceEndUserTransport>
{
    public async Task<HalFunctionPackage?> ExecuteAsync(FunctionContext context, IRemoteAssistanceEndUserTransport parameter)
    {
        // The call takes no port, so the result does not depend on which port asked.
        var mediumParameters =
            await parameter.SessionState.RetrieveMediumParameterAsync().ConfigureAwait(false);

        // A new package is built on every call, and the medium parameters are its only argument.
        var responseFunctionPackage = new HalFunctionPackage
                                      {
                                          // Clone the Name and Port so we don't
                                          // provide the same FunctionPackage instance over and over. Only change the arguments.
                                          Name = FunctionName,
                                          Port = context.Port,
                                          Arguments =
                                              new FunctionArgument[]
                                              {
                                                  new MediumParametersFunctionArgument
                                                  {
                                                      Value = mediumParameters
                                                  }
                                              }
                                      };

        return responseFunctionPackage;
    }

    /// <summary>
    /// The same string is in FaultedConnectionState's list of commands allowed while faulted, so
    /// the two must stay in step.
    /// </summary>
    public string FunctionName { get; } = "RetrieveMediumParameterAsync";
}
