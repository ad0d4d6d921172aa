/*
 * Writes fitting data to an Aurora instrument in several NVRAM writes bracketed by the fitting
 * state. A preamble is taken from the first command group holding a "hiid_pack" path and written
 * with the fitting state set to "Incomplete". Every command group is then written in order.
 * Finally the fitting state is written alone as "Completed".
 */
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// This strategy is implemented for the Aurora HW platform.
/// </summary>
internal class WriteNvRamAuroraStrategy : IWriteNvRamStrategy
{
    private readonly IExecutionContextExclusive executionContext;

    public WriteNvRamAuroraStrategy(IExecutionContextExclusive executionContext)
    {
        this.executionContext = executionContext;
    }

    public async Task WriteAsync(InstrumentDetails detectedInstrument, IEnumerable<IEnumerable<IVariable>> commandVariablesCollection, IVariable fittingStateVariable, CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings = default)
    {
        // First throws InvalidOperationException when no group contains a path starting with
        // "hiid_pack".
        var matching = commandVariablesCollection.First(vc => vc.Any(v => v.Path.StartsWith("hiid_pack", StringComparison.InvariantCulture)));

        var preamble = matching.Where(v => PreambleVariablePaths.Contains(v.Path)).ToList();

        // Rejects a preamble that already carries the fitting-state path, because the caller's
        // variable is appended below.
        if (preamble.Any(v => v.Path.Equals(fittingStateVariable.Path)))
        {
            throw new ArgumentException("Fitting data should not include fitting state.");
        }

        preamble.Add(fittingStateVariable);
        detectedInstrument.SetFittingState("Incomplete");
        fittingStateVariable.SetEnumValue("Incomplete");

        cancellationToken.ThrowIfCancellationRequested();

        // Write preamble
        await executionContext.WriteNvramAsync(cancellationToken, endUserSettings, preamble.ToArray()).ConfigureAwait(false);

        // The matching group is written again here, so its preamble variables are sent twice.
        foreach (var commandVariables in commandVariablesCollection)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var variables = commandVariables.ToArray();

            await executionContext.WriteNvramAsync(cancellationToken, endUserSettings, variables).ConfigureAwait(false);
        }

        fittingStateVariable.SetEnumValue("Completed");

        await executionContext.WriteNvramAsync(cancellationToken, endUserSettings, fittingStateVariable).ConfigureAwait(false);
    }

    private static readonly string[] PreambleVariablePaths =
    {
        "hiid_pack.production_staging_xble.FittingState",
        "hiid_pack.application_staging_xble.FittingApplicationId",
        "hiid_pack.application_staging_xble.FittingApplicationReleaseType",
        "hiid_pack.application_staging_xble.FittingApplicationLastUpdate"
    };
}
