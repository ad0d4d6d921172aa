/*
 * Runs the command of a single ChipActivity through the chip service and returns a
 * ChipActivityResult that pairs the activity name with the command the service returned. The
 * arguments are checked first, and a missing command is rejected. Cancellation is rethrown
 * unchanged with the command name in Data; every other failure becomes a WorkflowRuntimeException.
 * HasActivity needs only a command to be present and looks up neither the session nor the port.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.WorkflowProcessor;

internal class ChipActivityInvoker : ActivityInvokerBase<ChipActivity, ChipActivityResult>
{
    private readonly IChipService chipService;
    private readonly ILogger? logger;

    public ChipActivityInvoker(IChipService chipService, ILogger<ChipActivityInvoker>? logger)
    {
        this.chipService = chipService;
        this.logger = logger;
    }

    public override async Task<ChipActivityResult> InvokeActivityAsync(string sessionId, string port, ChipActivity chipActivity)
    {
        if (string.IsNullOrWhiteSpace(sessionId))
        {
            throw new ArgumentNullException(nameof(sessionId));
        }

        if (string.IsNullOrWhiteSpace(port))
        {
            throw new ArgumentNullException(nameof(port));
        }

        ArgumentNullException.ThrowIfNull(chipActivity, nameof(chipActivity));

        // Checked up front so the logging, the performance sensor and the catch blocks can read
        // Command.Name without a null check.
        if (chipActivity.Command == null)
        {
            throw new ArgumentException("There is no command to execute against the hearings instrument.", nameof(chipActivity));
        }

        this.logger?.Debug(() => FormattableString.Invariant($"ChipActivityInvoker '{chipActivity.Command.Name}', port '{port}'"));

        try
        {
            // The sensor sits inside the try, so it is disposed before any catch runs and measures
            // only the chip call.
            using (this.logger?.CreatePerformanceSensor("WorkflowProcessor", $"ChipActivityInvoker {chipActivity.Command.Name}, port {port}"))
            {
                ChipCommand result = await this.chipService.ExecuteChipCommandAsync(sessionId, port, chipActivity.Command).ConfigureAwait(false);

                return new ChipActivityResult(chipActivity.Name, result);
            }
        }
        catch (OperationCanceledException ex)
        {
            // throw; keeps the original OperationCanceledException and its stack, adding only the
            // command name.
            ex.Data.Add("CommandName", chipActivity.Command.Name);
            throw;
        }
        catch (Exception ex)
        {
            string message = string.Format(
                CultureInfo.InvariantCulture,
                "The ChipActivity failed for the following ChipCommand: {0}",
                chipActivity.Command?.Name);

            // The original exception is kept as the inner exception, and the command name goes
            // into the message.
            throw new WorkflowRuntimeException(message, ex);
        }
    }

    /// <summary>
    /// True whenever a command is set, whatever the session or port; a null activity gives false
    /// instead of throwing.
    /// </summary>
    public override bool HasActivity(string sessionId, string port, ChipActivity activity)
    {
        return activity?.Command != null;
    }
}
