/*
 * Runs one chip command for a port through the session state and wraps the result in a new
 * package. When the command is an HIConfigurationChipCommand, the raw original payload is stored
 * for the port before the run. It is removed afterwards, but only if storing reported success.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance;

using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.LoggingInterface;
using System.Linq;
using System.Threading.Tasks;

internal class ExecuteChipCommandFunctionExecuter : IFunctionExecuter<IRemoteAssistanceEndUserTransport>
{
    private readonly ILogger logger;

    public ExecuteChipCommandFunctionExecuter(ILogger<ExecuteChipCommandFunctionExecuter> logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// nameof yields "ExecuteChipCommandAsync", so the lookup key follows any rename of that
    /// interface member.
    /// </summary>
    public string FunctionName { get; } = nameof(IInstrumentOperations.ExecuteChipCommandAsync);

    public async Task<HalFunctionPackage?> ExecuteAsync(
        FunctionContext context,
        IRemoteAssistanceEndUserTransport parameter)
    {
        // Single() throws unless exactly one chip-command argument is present.
        var command = context.Arguments.OfType<ChipCommandFunctionArgument>()
                             .Select(
                                 c =>
                                     c.Value)
                             .Single();

        var instrumentSettingsCached = false;
        // Only a configuration command triggers caching; every other command runs without storing
        // settings.
        if (command is HIConfigurationChipCommand cc)
        {
            instrumentSettingsCached = parameter.StoreSettingsForInstrument(
                context.Port,
                context.OriginalPayload);
            // The logger may be null, and the lambda defers building the message text.
            logger?.Debug(
                () =>
                    $"{nameof(HIConfigurationChipCommand)} instrument settings cached: {instrumentSettingsCached}");
        }

        var result = await parameter.SessionState.ExecuteChipCommandAsync(context.Port, command).ConfigureAwait(false);

        // Removal is tied to the store result, so nothing is removed when storing returned false.
        if (instrumentSettingsCached)
        {
            var cachedInstrumentSettingsRemoved = parameter.RemoveSettingsForInstrument(
                context.Port);
            logger?.Debug(
                () => $"{nameof(HIConfigurationChipCommand)} cached instrument settings removed: {cachedInstrumentSettingsRemoved}");
        }

        // The reply uses this executer's name and the request's port, and its only argument is the
        // result command.
        return new HalFunctionPackage
               {
                   // Clone the Name and Port so we don't
                   // provide the same FunctionPackage instance over and over. Only change the arguments.
                   Name = FunctionName,
                   Port = context.Port,
                   Arguments = new FunctionArgument[] { new ChipCommandFunctionArgument { Value = result } }
               };
    }
}
