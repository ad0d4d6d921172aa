/*
 * Harness for running the bootstrapper application without its window. TestMachine owns a
 * temporary folder with the bundle data file and a package registry. TestConfigurationModel points
 * the Brand configuration's company folder there and lets tests set the customer-code rule and the
 * blocking mutex. ListLogging keeps messages in a list, and EngineLogging writes them to the
 * engine's log. InstallerRun performs one run in a fixed order (command line, configuration,
 * initialisation, detect, quit, shutdown), and the assembly attribute makes tests run one at a
 * time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using System.Xml.Linq;
using Phoenix.Bootstrapper;
using Phoenix.BrandBootstrapper;
using WixToolset.BootstrapperApplicationApi;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Installer.Tests
{
    /// <summary>
    /// A machine for the installer: a temp folder with the bundle's data, the engine's package
    /// registry and the all-users data folder of the configuration model.
    /// </summary>
    internal sealed class TestMachine : IDisposable
    {
        /// <summary>
        /// Every element of the data file is written in this namespace so the engine's reader finds
        /// it.
        /// </summary>
        private static readonly XNamespace Ns = BootstrapperApplicationData.Namespace;

        public TestMachine(string version = "2.0.0.0", long packageSize = 1000, string bundleUpgradeCode = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "installer-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            BundleUpgradeCode = bundleUpgradeCode ?? Guid.NewGuid().ToString("B");
            Registry = new PackageRegistry(Path.Combine(Folder, "registry.xml"));
            WriteBundle(version, packageSize);
        }

        public string Folder { get; }
        public string BundleUpgradeCode { get; }
        public string BaDataFile => Path.Combine(Folder, "BootstrapperApplicationData.xml");
        public string InstallFolder => Path.Combine(Folder, "Install");
        public string CompanyFolder => Path.Combine(Folder, "AllUsers");
        public PackageRegistry Registry { get; }

        /// <summary>
        /// Overwrites the data file with one bundle and four MSI packages, each with new product
        /// and upgrade codes plus the given version and size. BundleUpgradeCode is kept across
        /// calls, so a rewritten bundle counts as the same bundle for version checks.
        /// </summary>
        public void WriteBundle(string version, long packageSize)
        {
            XElement Package(string id) => new XElement(Ns + "WixPackageProperties",
                new XAttribute("Package", id), new XAttribute("DisplayName", id), new XAttribute("PackageType", "Msi"),
                new XAttribute("ProductCode", Guid.NewGuid().ToString("B")), new XAttribute("UpgradeCode", Guid.NewGuid().ToString("B")),
                new XAttribute("Version", version), new XAttribute("Vital", "yes"), new XAttribute("PackageSize", packageSize));
            new XDocument(new XElement(Ns + "BootstrapperApplicationData",
                new XElement(Ns + "WixBundleProperties", new XAttribute("DisplayName", "Fitting Software"), new XAttribute("Id", Guid.NewGuid().ToString("B")),
                    new XAttribute("UpgradeCode", BundleUpgradeCode), new XAttribute("Version", version), new XAttribute("PerMachine", "yes")),
                new XElement(Ns + "Variable", new XAttribute("Id", "CustomerName"), new XAttribute("Value", "Brand")),
                new XElement(Ns + "Variable", new XAttribute("Id", "InstallFolder"), new XAttribute("Value", InstallFolder)),
                new XElement(Ns + "Variable", new XAttribute("Id", "ReleaseName"), new XAttribute("Value", "2")),
                Package("Base"), Package("SoftwareUpdater"), Package("SoundStudio"), Package("SoundStudioContent"))).Save(BaDataFile);
        }

        /// <summary>
        /// A package counts as installed when the registry holds a product with that package id.
        /// </summary>
        public bool IsInstalled(string packageId) => System.Linq.Enumerable.Any(Registry.Products, p => p.Id == packageId);

        /// <summary>
        /// Deletes the dependency key each recorded product has under HKCR; false means a missing
        /// key is not an error. The whole folder is then removed recursively.
        /// </summary>
        public void Dispose()
        {
            foreach (var product in Registry.Products)
            {
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(@"Installer\Dependencies\" + product.Code, false);
            }

            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The Brand configuration with its all-users data folder on the test machine.
    /// </summary>
    internal class TestConfigurationModel : BrandConfigurationModel
    {
        /// <summary>
        /// Set by Create before the constructor runs, so CompanyName can return it even during base
        /// construction. ThreadStatic gives each thread its own value.
        /// </summary>
        [ThreadStatic] private static string companyFolder;

        private TestConfigurationModel(string customer, ILogging logger) : base(customer, logger) { }

        /// <summary>
        /// Redirects the configuration's all-users data into the test machine's folder.
        /// </summary>
        public override string CompanyName => companyFolder;

        public bool CustomerCodeRequired { get; set; }

        /// <summary>
        /// Each run holds its own application mutex: the process that would release the one it holds
        /// goes on running the next test.
        /// </summary>
        public string BlockingMutex { get; set; } = "GENIE_test_" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// The only application the configuration checks for another running instance is this mutex
        /// name.
        /// </summary>
        public override System.Collections.Generic.List<string> BlockingApps => new System.Collections.Generic.List<string> { BlockingMutex };

        public override bool RequiresCustomerCode => CustomerCodeRequired;

        /// <summary>
        /// Each call overwrites the thread's folder before constructing, so the model reads the
        /// machine passed most recently on this thread.
        /// </summary>
        public static TestConfigurationModel Create(TestMachine machine, string customer, ILogging logger)
        {
            companyFolder = machine.CompanyFolder;
            return new TestConfigurationModel(customer, logger);
        }
    }

    /// <summary>
    /// All four levels go into one list in call order, so tests can look for a message whatever
    /// level it was logged at.
    /// </summary>
    internal sealed class ListLogging : ILogging
    {
        public System.Collections.Generic.List<string> Messages { get; } = new System.Collections.Generic.List<string>();
        public void LogStandard(string message) => Messages.Add(message);
        public void LogVerbose(string message) => Messages.Add(message);
        public void LogDebug(string message) => Messages.Add(message);
        public void LogError(string message) => Messages.Add(message);
    }

    /// <summary>
    /// Maps each level onto the engine's log, so the configuration's messages end up in the run's
    /// log file.
    /// </summary>
    internal sealed class EngineLogging : ILogging
    {
        private readonly IEngine engine;
        public EngineLogging(IEngine engine) { this.engine = engine; }
        public void LogStandard(string message) => engine.Log(LogLevel.Standard, message);
        public void LogVerbose(string message) => engine.Log(LogLevel.Verbose, message);
        public void LogDebug(string message) => engine.Log(LogLevel.Debug, message);
        public void LogError(string message) => engine.Log(LogLevel.Error, message);
    }

    /// <summary>
    /// One unattended run of the bootstrapper application, as FittingBA.Run drives it without its
    /// window: command line, configuration, initialisation, detect (which plans and applies when
    /// silent), quit and shutdown.
    /// </summary>
    internal sealed class InstallerRun
    {
        public InstallerRun(TestMachine machine, LaunchAction action, ResumeType resume, Action<TestConfigurationModel> configure, params string[] args)
        {
            // A unique log file per run lets several runs on one machine keep separate logs, and
            // Log reads only this run's output.
            LogFile = Path.Combine(machine.Folder, "bundle-" + Guid.NewGuid().ToString("N") + ".log");
            var command = new BootstrapperCommand(action, Display.None, resume, args, logFile: LogFile);
            Engine = new Engine(new BootstrapperApplicationData(new FileInfo(machine.BaDataFile)), command, machine.Registry);
            var application = new FittingBA();
            ManagedBootstrapperApplication.Create(application, Engine, command);
            // BootstrapperDispatcher is static with a non-public setter, so reflection sets it to
            // the current thread's dispatcher.
            typeof(FittingBA).GetProperty(nameof(FittingBA.BootstrapperDispatcher)).GetSetMethod(true).Invoke(null, new object[] { Dispatcher.CurrentDispatcher });

            Model = new MainModel(application);
            // The command line is read before the configuration is built; the customer name comes
            // from the CustomerName variable in the data file.
            Model.CreateCommandLineHandler();
            var configuration = TestConfigurationModel.Create(machine, Model.GetBurnVariable(MainModel.BurnVariableCustomerName), new EngineLogging(Engine));
            // configure runs before the model receives the configuration and initialises, so
            // settings such as CustomerCodeRequired take effect.
            configure?.Invoke(configuration);
            Model.MyConfigurationModel = configuration;
            Model.Initialize();
            try
            {
                // A negative FinalResult after initialisation skips detect, but quit and shutdown
                // still run with that result.
                if (Model.FinalResult >= 0)
                {
                    Engine.Detect();
                }

                Engine.Quit((int)Model.FinalResult);
                Engine.Shutdown();
            }
            finally
            {
                // The process would end here and release what the configuration holds.
                configuration.ReleaseApplicationBlocking();
            }
        }

        public Engine Engine { get; }
        public MainModel Model { get; }
        public string LogFile { get; }
        /// <summary>
        /// Read from disk on every access, so it reflects everything written so far.
        /// </summary>
        public string Log => File.ReadAllText(LogFile);

        /// <summary>
        /// Only Install uses ResumeType.None; every other action is launched as if from Add/Remove
        /// Programs.
        /// </summary>
        public static InstallerRun Silent(TestMachine machine, LaunchAction action, params string[] args) =>
            new InstallerRun(machine, action, action == LaunchAction.Install ? ResumeType.None : ResumeType.Arp, null, args);
    }
}
