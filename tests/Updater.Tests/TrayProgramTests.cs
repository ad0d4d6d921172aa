/*
 * Starts the updater's tray program under Mono in a virtual X display from a copied bin folder,
 * and checks it from outside through its log file, its state file and its exit code. TrayFixture
 * clears the root folder, writes the data folder, copies the program and its libraries with a
 * config pointed at that folder, and starts the download service once for the class. StartTray and
 * EndGroup start and end each run as one process group. The tests cover a normal autostart, an
 * autostart with an unreadable preferences file, and an /exit run on a saved downloading state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using Galmeria.Genesis.SoftwareUpdater.UpdateController;
using Xunit;

/// <summary>
/// The tray program (304) started as the README starts it, under Mono and Xvfb, from a copy whose
/// configuration points at its own company data folder, with the download service (305) running.
/// </summary>
public sealed class TrayFixture : IDisposable
{
    /// <summary>
    /// A fixed path, deleted on each fixture start, so the log and state of a previous run cannot
    /// carry over.
    /// </summary>
    public static readonly string Root = "/tmp/Updater.Tests.Tray";
    public static readonly string DataFolder = Path.Combine(Root, "data");
    public static readonly string BinFolder = Path.Combine(Root, "bin");
    /// <summary>
    /// The folder the tray program's log, state, preferences and install files are read from in
    /// these tests.
    /// </summary>
    public static readonly string UpdaterFolder = Path.Combine(DataFolder, "BelmerexUpdater");
    private readonly Process service;

    public TrayFixture()
    {
        if (Directory.Exists(Root))
        {
            Directory.Delete(Root, true);
        }
        UpdaterFixture.WriteCompanyData(DataFolder, "Belmerex");
        Directory.CreateDirectory(BinFolder);
        var testBin = AppDomain.CurrentDomain.BaseDirectory;
        // Only the updater libraries and the executable are copied; the config is rewritten so its
        // fitting data path points into this fixture's data folder.
        foreach (var file in Directory.GetFiles(testBin, "Galmeria.Genesis.SoftwareUpdater.*.dll"))
        {
            File.Copy(file, Path.Combine(BinFolder, Path.GetFileName(file)), true);
        }
        File.Copy(Path.Combine(testBin, "SoftwareUpdater.exe"), Path.Combine(BinFolder, "SoftwareUpdater.exe"), true);
        File.WriteAllText(Path.Combine(BinFolder, "SoftwareUpdater.exe.config"), File.ReadAllText(Path.Combine(testBin, "SoftwareUpdater.exe.config"))
            .Replace("/var/tmp/SoftwareUpdater/FittingData", Path.Combine(DataFolder, "FittingData")));
        // The download service runs as its own process for the life of the fixture and is killed
        // in Dispose.
        service = UpdaterFixture.StartDownloadService(Path.Combine(Root, "service"), DataFolder);
    }

    public static Process StartTray(string argument)
    {
        // setsid puts xvfb-run, its X server and the program in one process group to end together.
        return Process.Start(new ProcessStartInfo("setsid", "xvfb-run -a mono SoftwareUpdater.exe " + argument)
        {
            UseShellExecute = false,
            WorkingDirectory = BinFolder
        });
    }

    public static void EndGroup(Process process)
    {
        // The minus before the id sends SIGTERM to the whole group that setsid created; the test
        // then waits up to 10 seconds for the started process.
        Process.Start("kill", "-TERM -- -" + process.Id).WaitForExit();
        process.WaitForExit(10000);
    }

    public void Dispose()
    {
        // Kill throws for a process that has already exited, hence the check.
        if (!service.HasExited)
        {
            service.Kill();
        }
    }
}

// In the "Updater" collection: its fixture writes the tests' company data before this class's fixture
// reads Config, which keeps what it first reads (an empty brand when the manufacturer file is missing).
[Collection("Updater")]
public class TrayProgramTests : IClassFixture<TrayFixture>
{
    /// <summary>
    /// Reads the whole log on each call, or an empty string before the log exists, so WaitFor can
    /// poll it.
    /// </summary>
    private static string Log => File.Exists(Path.Combine(TrayFixture.UpdaterFolder, "log1.txt"))
        ? File.ReadAllText(Path.Combine(TrayFixture.UpdaterFolder, "log1.txt")) : string.Empty;

    [Fact]
    public void The_tray_program_starts_at_logon_and_stays_in_the_tray()
    {
        var tray = TrayFixture.StartTray("/autostart");
        try
        {
            UpdaterFixture.WaitFor(() => Log.Contains("Starting in IdleState."), "the tray program to start");
            // After the start line the program gets two more seconds, in which an exit or a close
            // message would show up.
            System.Threading.Thread.Sleep(2000);

            Assert.False(tray.HasExited);
            Assert.DoesNotContain("needs to close", Log);
        }
        finally
        {
            TrayFixture.EndGroup(tray);
        }
    }

    [Fact]
    public void The_tray_program_starts_at_logon_with_an_unreadable_preferences_file()
    {
        var preferences = Path.Combine(TrayFixture.UpdaterFolder, "preferences.xml");
        Directory.CreateDirectory(TrayFixture.UpdaterFolder);
        File.WriteAllText(preferences, "<Preferences><AutomaticUpdateCheckInterval>Hourly</AutomaticUpdateCheckInterval></Preferences>");
        // The log length before this run, so only this run's lines are searched when the log
        // already holds earlier ones.
        var logged = Log.Length;
        var tray = TrayFixture.StartTray("/autostart");
        try
        {
            // An exit of the program also ends the wait, so the asserts below report a crash at
            // once.
            UpdaterFixture.WaitFor(() => Log.Substring(logged).Contains("Starting in IdleState.") || tray.HasExited, "the tray program to start");
            System.Threading.Thread.Sleep(2000);

            Assert.False(tray.HasExited);
            Assert.DoesNotContain("needs to close", Log.Substring(logged));
        }
        finally
        {
            TrayFixture.EndGroup(tray);
            File.Delete(preferences);
        }
    }

    [Fact]
    public void Exit_cancels_the_download_and_deletes_the_manifest()
    {
        var manifest = Path.Combine(TrayFixture.UpdaterFolder, "InstallFiles", "updatemanifest.xml");
        var stateFile = Path.Combine(TrayFixture.UpdaterFolder, "currentstate.xml");
        Directory.CreateDirectory(Path.GetDirectoryName(manifest));
        File.WriteAllText(manifest, UpdaterFixture.Manifest("1.1.0.0", "data.bin", "setup.sh"));
        using (var stream = File.Create(stateFile))
        {
            // A downloading state, serialized as the base State type, makes the /exit run start
            // with a download under way.
            new XmlSerializer(typeof(State)).Serialize(stream, new DownloadingState());
        }

        var tray = TrayFixture.StartTray("/exit");
        Assert.True(tray.WaitForExit(60000), "the /exit run did not end");

        Assert.Equal(0, tray.ExitCode);
        Assert.False(File.Exists(manifest));
        Assert.Contains("IdleState", File.ReadAllText(stateFile));
        // The deleted manifest, the IdleState in the state file and this log line together show
        // the download was canceled before the program exited.
        Assert.Contains("All downloads have been cancelled", Log);
    }
}
