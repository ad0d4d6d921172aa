using System.Collections.Generic;
using System.IO;
using System.Threading;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.InstallationManager;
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
        var controller = new UpdateController(fixture.DownloadService, UpdaterFixture.CreateVersionManager(),
            new InstallManager(Config.InstallFilesFolder), LogHandler.Instance);
        var states = new List<string>();
        controller.UpdateStatusChanged += (s, e) => { lock (states) states.Add(controller.CurrentState.GetType().Name); };
        UpdateAvailableEventArgs available = null;
        var checkDone = new ManualResetEventSlim();
        controller.UpdateAvailable += (s, e) => { available = e; checkDone.Set(); };
        var ready = new ManualResetEventSlim();
        controller.InstallationReady += (s, e) => ready.Set();
        controller.InitializeController();
        controller.InitializeState();

        controller.UpdateCheck(true);
        Assert.True(checkDone.Wait(30000), "no update check result");
        Assert.True(available.UpdateAvailable && available.ManualCheck);

        controller.StartDownload();
        Assert.True(ready.Wait(30000), "download not ready");
        Assert.IsType<InstallWaitState>(UpdateController.PersistedState);

        controller.StartInstallation();
        // The vendor's public key is not shipped, so the signature check refuses the files and the
        // controller recovers to Idle with the install files removed.
        UpdaterFixture.WaitFor(() => { lock (states) return states[states.Count - 1] == "IdleState" && states.Contains("InstallingState"); }, "the return to Idle");
        Assert.Equal(new[] { "IdleState", "DownloadingState", "InstallWaitState", "InstallingState", "IdleState" }, states.ToArray());
        Assert.Empty(Directory.GetFiles(Config.InstallFilesFolder));
        Assert.Null(controller.UpdateManifest);
    }
}
