/*
 * Writes all fitting data to a SOPI instrument in one NVRAM write. The fitting state is set to
 * "Completed" first and appended after every variable of every command group, flattened in order.
 */
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// This strategy is used when SOPI is involved in the communication.
/// </summary>
internal class WriteNvRamSopiStrategy : IWriteNvRamStrategy
{
    private readonly IExecutionContextExclusive executionContext;

    public WriteNvRamSopiStrategy(IExecutionContextExclusive executionContext)
    {
        this.executionContext = executionContext;
    }

    public Task WriteAsync(InstrumentDetails detectedInstrument, IEnumerable<IEnumerable<IVariable>> commandVariablesCollection, IVariable fittingStateVariable, CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings = default)
    {
        fittingStateVariable.SetEnumValue("Completed");

        var variablesToBeWritten = commandVariablesCollection
            .SelectMany(c => c)
            .Append(fittingStateVariable)
            .ToArray();

        // The write task is returned without awaiting, so its exceptions surface at the caller's
        // await.
        return executionContext.WriteNvramAsync(cancellationToken, endUserSettings, variablesToBeWritten);
    }
}
