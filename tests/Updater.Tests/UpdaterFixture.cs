using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.DownloadServiceFacade;
using Galmeria.Genesis.SoftwareUpdater.InstallationManager;
using Galmeria.Genesis.SoftwareUpdater.UpdateController;
using Galmeria.Genesis.SoftwareUpdater.VersionManager;
using UpdateWebService;
using Xunit;

// Mono can crash when several test classes load assemblies at once: run the classes one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One company data folder (from FittingDataDir in App.config), the update web server stand-in on
/// loopback, the download service (305) on its IPC port in this process, one download facade
/// (062): Remoting allows one of each per process, and the tray program's update controller (320),
/// one per process as there: its states listen to the facade's events for good.
/// </summary>
public sealed class UpdaterFixture : IDisposable
{
    public const string ServerPrefix = "http://127.0.0.1:8731/";
    public const string FilesUri = ServerPrefix + "files/update/";
    public static readonly string Root = "/tmp/Updater.Tests";
    public static readonly string DataFolder = Path.Combine(Root, "data");
    public static readonly string ServerFolder = Path.Combine(Root, "server");
    public static readonly string ManifestFile = Path.Combine(ServerFolder, "manifest.xml");

    private readonly UpdateWebServiceHost server;
    private readonly Process service;

    public UpdaterFixture()
    {
        if (Directory.Exists(Root))
        {
            Directory.Delete(Root, true);
        }
        // Config reads the manufacturer file once, so the data folder is filled before anything touches it.
        WriteCompanyData(DataFolder, "UpdaterTests");
        Directory.CreateDirectory(Path.Combine(ServerFolder, "files", "update"));
        File.WriteAllText(Path.Combine(ServerFolder, "files", "update", "data.bin"), new string('x', 200000));
        File.WriteAllText(Path.Combine(ServerFolder, "files", "update", "setup.sh"), "#!/bin/sh\nexit 0\n");
        File.WriteAllText(ManifestFile, Manifest("1.1.0.0", "data.bin", "setup.sh"));

        server = new UpdateWebServiceHost(ServerPrefix, ManifestFile, Path.Combine(ServerFolder, "files"));
        server.Start();
        service = StartDownloadService(Path.Combine(Root, "service"), DataFolder);
        DownloadService = new BitsDownloadServiceFacade();
        Controller = new UpdateController(DownloadService, CreateVersionManager(), new InstallManager(Config.InstallFilesFolder), LogHandler.Instance);
        Controller.InitializeController();
        Controller.InitializeState();
    }

    public IDownloadServiceFacade DownloadService { get; }

    public UpdateController Controller { get; }

    /// <summary>The version manager with the real WCF proxy, pointed at the stand-in by the endpoint in App.config.</summary>
    public static VersionManager CreateVersionManager()
    {
        var proxy = new UpdateServiceProxy();
        var configuredAddress = proxy.Endpoint.Address;
        var versionManager = new VersionManager(proxy, LogHandler.Instance);
        proxy.Endpoint.Address = configuredAddress;
        return versionManager;
    }

    /// <summary>
    /// Starts the download service (305) the way the README does, under mono-service, from a copy
    /// whose configuration points at the given company data folder; returns once its IPC port answers.
    /// </summary>
    public static Process StartDownloadService(string folder, string companyFolder)
    {
        const string exe = "Galmeria.Genesis.SoftwareUpdater.DownloadService.exe";
        var binFolder = AppDomain.CurrentDomain.BaseDirectory;
        Directory.CreateDirectory(folder);
        foreach (var file in new[] { exe, "Galmeria.Genesis.SoftwareUpdater.Common.dll" })
        {
            File.Copy(Path.Combine(binFolder, file), Path.Combine(folder, file), true);
        }
        File.WriteAllText(Path.Combine(folder, exe + ".config"), File.ReadAllText(Path.Combine(binFolder, exe + ".config"))
            .Replace("/var/tmp/SoftwareUpdater/FittingData", Path.Combine(companyFolder, "FittingData")));
        var brand = XDocument.Load(Path.Combine(companyFolder, "Common", "ManufacturerInfo.xml")).Root.Element("Brand").Value;
        var port = Path.Combine(Path.GetTempPath(), brand + "_downloader_service");
        File.Delete(port);
        var process = Process.Start(new ProcessStartInfo("mono",
            "/usr/lib/mono/4.5/mono-service.exe -d:" + folder + " -l:" + Path.Combine(folder, "service.lock") + " " + Path.Combine(folder, exe))
        {
            UseShellExecute = false
        });
        // The port's socket file is made before the service listens on it: a call in between is refused.
        WaitFor(() => Answers(port), "the download service's IPC port");
        return process;
    }

    private static bool Answers(string socketFile)
    {
        using (var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified))
        {
            try
            {
                socket.Connect(new UnixSocketEndPoint(socketFile));
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    public static void WriteCompanyData(string folder, string brand)
    {
        Directory.CreateDirectory(Path.Combine(folder, "FittingData"));
        Directory.CreateDirectory(Path.Combine(folder, "Common"));
        new XDocument(new XElement("ManufacturerInfo",
            new XElement("Brand", brand), new XElement("MarketName", "GB"), new XElement("SelectedLanguage", "en-GB")))
            .Save(Path.Combine(folder, "Common", "ManufacturerInfo.xml"));
        Directory.CreateDirectory(Path.Combine(folder, "Fitting"));
        new XDocument(new XElement("ApplicationVersion", new XElement("ProductVersion",
            new XElement("Major", 1), new XElement("Minor", 0), new XElement("Build", 0), new XElement("Revision", 0))))
            .Save(Path.Combine(folder, "Fitting", Config.ApplicationVersionFileName));
    }

    /// <summary>An update of the "Fitting" product (installed 1.0.0.0) whose last file is the setup program.</summary>
    public static string Manifest(string version, params string[] files)
    {
        var sign = new byte[] { 1, 2, 3, 4 };
        var jobFiles = new List<DownloadJobFile>();
        foreach (var file in files)
        {
            jobFiles.Add(new DownloadJobFile(file, 0, null, sign));
        }
        var manifest = new UpdateManifest(version, "1.0.0.0", "Fitting", "UpdaterTests", "All",
            new[] { new Description("en-GB", "Test update") }, new Message[0], 1000,
            new DownloadJob(null, jobFiles.ToArray(), FilesUri), new FileInstallationJob(files[files.Length - 1], sign),
            new List<BlockingApplication>()) { Algorithm = "SHA512" };
        return UpdateManifest.UpdateManifestToXmlDocument(manifest).ToString();
    }

    public static void WaitFor(Func<bool> condition, string what)
    {
        var end = DateTime.Now.AddSeconds(30);
        while (!condition())
        {
            if (DateTime.Now > end)
            {
                throw new TimeoutException("Timed out waiting for " + what);
            }
            Thread.Sleep(50);
        }
    }

    public void Dispose()
    {
        server.Dispose();
        if (!service.HasExited)
        {
            service.Kill();
        }
    }
}

/// <summary>The address of a Unix domain socket (the IPC channel's port on Mono).</summary>
internal sealed class UnixSocketEndPoint : EndPoint
{
    private readonly string path;

    public UnixSocketEndPoint(string path)
    {
        this.path = path;
    }

    public override AddressFamily AddressFamily => AddressFamily.Unix;

    public override EndPoint Create(SocketAddress socketAddress) => this;

    public override SocketAddress Serialize()
    {
        var bytes = Encoding.UTF8.GetBytes(path);
        var address = new SocketAddress(AddressFamily.Unix, 2 + bytes.Length + 1);
        for (var i = 0; i < bytes.Length; i++)
        {
            address[2 + i] = bytes[i];
        }
        return address;
    }
}

[CollectionDefinition("Updater")]
public class UpdaterCollection : ICollectionFixture<UpdaterFixture>
{
}
