namespace Syrora.MpHal.ChipService.RemoteAssistance;

using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.LoggingInterface;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// Runs a batch of chip commands and returns one result argument per result.
/// </summary>
internal class ExecuteChipCommandsFunctionExecuter : IFunctionExecuter<IRemoteAssistanceEndUserTransport>
{
    private readonly ILogger? logger;

    public ExecuteChipCommandsFunctionExecuter(ILogger<ExecuteChipCommandsFunctionExecuter>? logger)
    {
        this.logger = logger;
    }

    public string FunctionName { get; } = "ExecuteChipCommandsAsync";

    public async Task<HalFunctionPackage?> ExecuteAsync(
        FunctionContext context,
        IRemoteAssistanceEndUserTransport parameter)
    {
        // An empty batch is allowed here and is passed on as an empty array.
        var commands = context.Arguments
                              .OfType<ChipCommandFunctionArgument>()
                              .Select(c => c.Value)
                              .ToArray();

        var instrumentSettingsCached = false;
        // Settings are cached only when the batch holds exactly one command and it is a
        // configuration command. An empty batch or a batch of several commands is not cached.
        if (commands.Length == 1 && commands[0] is HIConfigurationChipCommand)
        {
            instrumentSettingsCached = parameter.StoreSettingsForInstrument(
                context.Port,
                context.OriginalPayload);
            logger?.Debug(
                () =>
                    $"{nameof(HIConfigurationChipCommand)} instrument settings cached: {instrumentSettingsCached}");
        }

        var results = await parameter.SessionState.ExecuteChipCommandsAsync(context.Port, commands).ConfigureAwait(false);

        // The cache is not removed if executing the batch throws.
        if (instrumentSettingsCached)
        {
            var cachedInstrumentSettingsRemoved = parameter.RemoveSettingsForInstrument(
                context.Port);
            logger?.Debug(
                () => $"{nameof(HIConfigurationChipCommand)} cached instrument settings removed: {cachedInstrumentSettingsRemoved}");
        }

        // Each result is wrapped in its own ChipCommandFunctionArgument, in the order it was
        // returned.
        return new HalFunctionPackage
               {
                   // Clone the Name and Port so we don't
                   // provide the same FunctionPackage instance over and over. Only change the arguments.
                   Name = FunctionName,
                   Port = context.Port,
                   Arguments =
                       results.Select(
                                  cc =>
                                      new ChipCommandFunctionArgument { Value = cc })
                               .Cast<FunctionArgument>()
                              .ToArray()
               };
    }
}
