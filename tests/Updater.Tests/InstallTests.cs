/*
 * Runs the install manager on folders prepared with a data file and a shell script as the setup
 * program, and checks the outcome through its events. A zero exit code completes the install, and
 * a non-zero one is reported with its code. Signature checking stops these files from being
 * installed. A file name leading out of the folder throws. PrepareInstallFolder builds each folder
 * afresh and reads the manifest from the fixture's manifest text. The script writes its arguments
 * to setup.ran, so a test can see whether and how it ran.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.InstallationManager;
using Xunit;

[Collection("Updater")]
public class InstallTests
{
    public InstallTests(UpdaterFixture fixture)
    {
    }

    private static UpdateManifest PrepareInstallFolder(string folder, int setupExitCode)
    {
        if (Directory.Exists(folder))
        {
            // The folder is deleted first, so a setup.ran left by an earlier run cannot make a
            // test pass.
            Directory.Delete(folder, true);
        }
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "data.bin"), "data");
        var setup = Path.Combine(folder, "setup.sh");
        // The script writes its own arguments into setup.ran beside itself, then exits with the
        // given code.
        File.WriteAllText(setup, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/setup.ran\"\nexit " + setupExitCode + "\n");
        // The script is made executable so the installer can start it.
        Process.Start("chmod", "+x " + setup).WaitForExit();
        return UpdateManifest.XmlToUpdateManifest(System.Xml.Linq.XDocument.Parse(UpdaterFixture.Manifest("1.1.0.0", "data.bin", "setup.sh")));
    }

    [Fact]
    public void The_setup_program_runs_and_its_success_completes_the_installation()
    {
        var folder = Path.Combine(UpdaterFixture.Root, "install-ok");
        var manifest = PrepareInstallFolder(folder, 0);
        var manager = new InstallManager(folder);
        var complete = new ManualResetEventSlim();
        manager.InstallComplete += (s, e) => complete.Set();

        manager.StartInstall(manifest, new WindowsInstallerInstallationExecuter(manager), false);

        Assert.True(complete.Wait(20000), "no InstallComplete");
        // The setup program must have received exactly -MediaType=Updater as its arguments.
        Assert.Equal("-MediaType=Updater", File.ReadAllText(Path.Combine(folder, "setup.ran")).Trim());
    }

    [Fact]
    public void A_failing_setup_program_reports_its_exit_code()
    {
        var folder = Path.Combine(UpdaterFixture.Root, "install-fail");
        var manifest = PrepareInstallFolder(folder, 3);
        var manager = new InstallManager(folder);
        InstallErrorEventArgs error = null;
        var done = new ManualResetEventSlim();
        manager.InstallError += (s, e) => { error = e; done.Set(); };

        manager.StartInstall(manifest, new WindowsInstallerInstallationExecuter(manager), false);

        Assert.True(done.Wait(20000), "no InstallError");
        // Exit code 3 from the script arrives unchanged in the error's SetupExitCode.
        Assert.Equal(3, error.SetupExitCode);
    }

    [Fact]
    public void Files_whose_signature_cannot_be_verified_are_not_installed()
    {
        var folder = Path.Combine(UpdaterFixture.Root, "install-unsigned");
        var manifest = PrepareInstallFolder(folder, 0);
        var manager = new InstallManager(folder);
        SignatureVerificationFailedEventArgs failed = null;
        var done = new ManualResetEventSlim();
        manager.SignatureVerificationFailed += (s, e) => { failed = e; done.Set(); };

        // Unlike the other tests, the last argument is true here. With it, these files raise
        // SignatureVerificationFailed and the script never runs.
        manager.StartInstall(manifest, new WindowsInstallerInstallationExecuter(manager), true);

        Assert.True(done.Wait(20000), "no SignatureVerificationFailed");
        Assert.NotNull(failed.Error);
        Assert.False(File.Exists(Path.Combine(folder, "setup.ran")));
    }

    [Fact]
    public void A_file_name_leading_out_of_the_install_folder_is_refused()
    {
        var folder = Path.Combine(UpdaterFixture.Root, "install-outside");
        var manifest = PrepareInstallFolder(folder, 0);
        var files = manifest.DownloadJob.Files;
        // The first file's name is replaced by one that climbs out to a sibling folder, and its
        // signature entry is kept. StartInstall must throw before anything runs, so this test
        // needs no handlers and gives the executer no manager.
        files[0] = new DownloadJobFile("../install-ok/data.bin", 0, null, files[0].Sign);

        Assert.Throws<InstallManagerException>(() =>
            new InstallManager(folder).StartInstall(manifest, new WindowsInstallerInstallationExecuter(null), false));
    }
}
