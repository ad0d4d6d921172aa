/*
 * Runs the shared update controller through a whole update against the local web server and
 * download service. It then checks the order of state changes, the persisted state, and that the
 * install files and manifest are cleared afterwards. The second test stalls a download by hiding a
 * served file, cancels it, and checks that the controller is back in Idle. Both tests use the one
 * controller from the collection fixture, so each must leave it in Idle with an empty install
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.UpdateController;
using Xunit;

[Collection("Updater")]
public class UpdateControllerTests
{
    private readonly UpdaterFixture fixture;

    public UpdateControllerTests(UpdaterFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void An_update_goes_from_Idle_through_Downloading_and_InstallWait_to_Installing()
    {
        var controller = fixture.Controller;
        var states = new List<string>();
        // Each change records the type name of CurrentState at that moment. The list is locked
        // because the test thread reads it in WaitFor while the handler may still be adding to it.
        controller.UpdateStatusChanged += (s, e) => { lock (states) states.Add(controller.CurrentState.GetType().Name); };
        UpdateAvailableEventArgs available = null;
        var checkDone = new ManualResetEventSlim();
        controller.UpdateAvailable += (s, e) => { available = e; checkDone.Set(); };
        var ready = new ManualResetEventSlim();
        controller.InstallationReady += (s, e) => ready.Set();

        controller.UpdateCheck(true);
        // Wait returns false after 30 seconds, so a missing result fails the test with a message
        // instead of hanging it.
        Assert.True(checkDone.Wait(30000), "no update check result");
        Assert.True(available.UpdateAvailable && available.ManualCheck);

        controller.StartDownload();
        Assert.True(ready.Wait(30000), "download not ready");
        // PersistedState is read from the static member, so this checks the saved state and not
        // only the one in memory.
        Assert.IsType<InstallWaitState>(UpdateController.PersistedState);

        controller.StartInstallation();
        // The vendor's public key is not shipped, so the signature check refuses the files and the
        // controller recovers to Idle with the install files removed.
        UpdaterFixture.WaitFor(() => { lock (states) return states[states.Count - 1] == "IdleState" && states.Contains("InstallingState"); }, "the return to Idle");
        // The whole sequence is compared, so any extra, missing or repeated transition fails.
        Assert.Equal(new[] { "DownloadingState", "InstallWaitState", "InstallingState", "IdleState" }, states.ToArray());
        Assert.Empty(Directory.GetFiles(Config.InstallFilesFolder));
        Assert.Null(controller.UpdateManifest);
    }

    [Fact]
    public void A_download_started_from_the_tray_is_cancelled_and_the_state_returns_to_Idle()
    {
        var controller = fixture.Controller;
        var checkDone = new ManualResetEventSlim();
        controller.UpdateAvailable += (s, e) => checkDone.Set();
        controller.UpdateCheck(true);
        Assert.True(checkDone.Wait(30000), "no update check result");

        // The first file is gone from the server once the download runs: the job stays downloading,
        // waiting to be resumed, until it is cancelled.
        var served = Path.Combine(UpdaterFixture.ServerFolder, "files", "update", "data.bin");
        // The file is renamed so the server cannot serve it; the finally block renames it back for
        // later tests.
        File.Move(served, served + ".away");
        var stalled = new ManualResetEventSlim();
        // The handler is kept in a variable so it can be removed from the shared download service
        // afterwards.
        System.EventHandler<DownloadErrorEventArgs> handler = (s, e) => stalled.Set();
        fixture.DownloadService.DownloadError += handler;
        try
        {
            controller.StartDownload();
            Assert.True(stalled.Wait(30000), "no DownloadError");
            // After the error the controller is still in DownloadingState.
            Assert.Same(controller.DownloadingState, controller.CurrentState);

            // The download is cancelled before the file is restored, so the job cannot resume and
            // finish.
            controller.CancelDownload();
        }
        finally
        {
            fixture.DownloadService.DownloadError -= handler;
            File.Move(served + ".away", served);
        }

        Assert.Same(controller.IdleState, controller.CurrentState);
        Assert.IsType<IdleState>(UpdateController.PersistedState);
        Assert.Null(controller.UpdateManifest);
        Assert.Empty(Directory.GetFiles(Config.InstallFilesFolder));
    }
}
