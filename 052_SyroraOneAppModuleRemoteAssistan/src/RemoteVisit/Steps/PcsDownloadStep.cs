/*
 * Makes sure release packages are installed on the selected left and right hearing instruments and
 * reports whether both succeeded. Each side runs independently with its own retries, and an absent
 * side counts as true. The combined flag is always delivered as a success, so failure shows up as
 * false rather than as a SessionError.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

public class PcsDownloadStep(
    ISessionStateTracker sessionStateTracker,
    IReleasePackageInstaller releasePackageInstaller,
    IAppLogger<PcsDownloadStep> logger)
    : IPcsDownloadStep
{
    public IObservable<OperationResult<SessionError, bool>> CreateObservable(IObservable<System.Reactive.Unit> disposeStream)
    {
        var hi = sessionStateTracker.CurrentState.SelectedHearingInstruments;

        // The selection is read when CreateObservable is called. CombineLatest ANDs the two sides,
        // a dispose signal races in as false, and FirstAsync keeps whichever value comes first.
        return DownloadPcs(hi.Left)
            .CombineLatest(DownloadPcs(hi.Right), (l, r) => l & r)
            .Merge(disposeStream.Select(_ => false))
            .FirstAsync()
            .Select(OperationResult<SessionError, bool>.Success);
    }

    private IObservable<bool> DownloadPcs(IHearingInstrument? hi)
    {
        var attemptCount = 0;

        if (hi != null)
        {
            return Observable
                .FromAsync(() =>
                {
                    logger.Information($"SIDE: {hi.Side} - Start ensuring packages are installed");
                    return releasePackageInstaller.EnsureReleasePackageInstalled(hi);
                })
                .Do(result =>
                {
                    attemptCount++;
                    if (result is false)
                    {
                        logger.Warning($"SIDE: {hi.Side} - Failed ensuring packages installed on attempt {attemptCount}");

                        throw new Exception("Go to OnError");
                    }

                    logger.Information($"SIDE: {hi.Side} - Success ensuring packages installed on attempt {attemptCount}");
                })
                .Retry(4)
                .Catch((Exception ex) =>
                {
                    logger.Error($"SIDE: {hi.Side} All packages download attempts failed");

                    return Observable.Return(false);
                });
        }

        return Observable.Return(true);
    }
}
