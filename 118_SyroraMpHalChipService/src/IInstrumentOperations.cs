using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Command execution addressed by port.
/// </summary>
internal interface IInstrumentOperations
{
    /// <summary>
    /// The results are returned in the same order as the commands given.
    /// </summary>
    Task<ChipCommand[]> ExecuteChipCommandsAsync(string port, params ChipCommand[] chipCommands);

    Task<ChipCommand> ExecuteChipCommandAsync(string port, ChipCommand chipCommand);

    /// <summary>
    ///     Commands which are used to store device data like settings Using this command will cause a commit to nvram
    ///     if the reception of all previous commands was verified (ExecuteChipCommands(....ExecuteMode.Verify)
    ///     in an unexisting session.
    ///     Note: If the session is already open and DFI is not written to, then this command will have no special persistence effect.
    /// </summary>
    /// <param name="port">
    ///     The port where commands are to be executed
    /// </param>
    /// <param name="persistenceOption">
    ///     Configuration persistence option
    /// </param>
    /// <returns></returns>
    Task FlushDeviceDataAsync(string port,
        HIConfigurationPersistanceOption persistenceOption);
}
