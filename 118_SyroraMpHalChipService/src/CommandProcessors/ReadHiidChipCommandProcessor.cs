using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;


namespace Syrora.MpHal.ChipService.CommandProcessors;

/// <summary>
/// Reads named HIID variables in one read and returns their values as a dictionary on the command.
/// </summary>
internal class ReadHiidChipCommandProcessor : InteractiveChipCommandProcessor
{
    private readonly IChipConfigurationArtifacts chipConfiguration;
    public override Type ChipCommandType { get; } = typeof(ReadHiidChipCommand);

    public ReadHiidChipCommandProcessor(IChipConfigurationArtifacts chipConfiguration)
    {
        this.chipConfiguration = chipConfiguration;
    }

    internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams, ChipCommand chipCommand)
    {
        var command = (ReadHiidChipCommand)chipCommand;

        // Get memory map container by switch of parameters from the instrument or the command
        IMemoryMapContainer container = commandParams.MemoryMapContainer;
        // Without a supplied container, one is built from the detected instrument's version and
        // target, falling back to the values in the command when no instrument is detected on the
        // port.
        if (container is null)
        {
            if (commandParams.SessionData.DetectedInstruments.TryGetValue(
                    commandParams.ExecutionContextInteractive.Port, out var instrumentDetails))
            {
                container = CreateHiidMemoryMapContainer(instrumentDetails.HiidData.Version,
                    instrumentDetails.EsPlatformTargetUid);
            }
            else
            {
                container = CreateHiidMemoryMapContainer(command.HiidVersion, command.EsPlatformTargetUid);
            }
        }

        // Collecting the variable from the memory map container
        var variableList = new List<IVariable>();
        foreach (var hiidVariableName in command.HiidVariableNames)
        {
            // SelectVariable is called per name, so duplicate names add the same variable twice to
            // the read list.
            var variable = container.SelectVariable(hiidVariableName);
            variableList.Add(variable);
        }

        // Update / Read all the variables at once
        await commandParams.ExecutionContextInteractive.ReadAsync(variableList.ToArray()).ConfigureAwait(false);

        // Converting to dictionary for the chip command object
        command.HiidVariableValues = variableList.ConvertToDictionary();

        return command;
    }

    /// <summary>
    /// Creates a HIID memory map container.
    /// </summary>
    /// <param name="hiidInterfaceVersion">The HIID interface version.</param>
    /// <param name="esPlatformTargetUid">The ES platform target UID.</param>
    /// <returns>The HIID memory map container.</returns>
    private IMemoryMapContainer CreateHiidMemoryMapContainer(Version hiidInterfaceVersion, int esPlatformTargetUid)
    {
        // Managers are cached per version and target, so repeated reads reuse them while each call
        // gets a new container.
        var hiidMemoryMapTypesManager =
            chipConfiguration.GetOrAddHiidMemoryMapManager(hiidInterfaceVersion, esPlatformTargetUid);
        var container = hiidMemoryMapTypesManager.CreateMemoryMapContainer();
        return container;
    }
}
