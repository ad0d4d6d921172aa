/*
 * Builds the support mail. It checks that mail can be sent, exports the last seven days of logs
 * into a zip, and opens the composer with the subject and body from the body composer. Back
 * navigation uses the tag shared with the facade.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts.AppLogExport;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Mail;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport.ReportIssue;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport;

public sealed class ConsumerSupportFlow(INavigationService navigationService,
                                        IMailComposer mailComposer,
                                        ILogsPackageExporter logsPackageExporter,
                                        ICustomerSupportMailBodyComposer mailBodyComposer) : IConsumerSupportFlow
{
    public static readonly NavigationTag Tag = new(nameof(ConsumerSupportFlow));

    /// <summary>
    /// How far back the logs attached to a support mail reach.
    /// </summary>
    private static readonly TimeSpan LogsPeriod = TimeSpan.FromDays(7);

    public async Task<bool> ComposeSupportMailAsync(string email)
    {
        // Checked before exporting, so no logs are packed when no mail can be composed.
        if (!mailComposer.CanSendEmail())
        {
            return false;
        }

        var now = DateTime.Now;
        // The export window starts seven days before now. A null package result is passed to the
        // composer as an empty string.
        var logsPackage = await logsPackageExporter.ExportLogPackage(
            new LogExportRequest(now - LogsPeriod, TimeSpan.Zero, "logs.zip", true));

        return await mailComposer.ComposeMail(email,
            mailBodyComposer.ComposeSubject(),
            mailBodyComposer.ComposeBody(),
            logsPackage ?? string.Empty);
    }

    public Task GoBackAsync() => navigationService.GoBackAsync(Tag);
}
