/*
 * Starts the tray updater. Main registers crash handlers, handles the uninstall switch, checks the
 * manufacturer file, applies the saved UI language, optionally waits for the download service,
 * enforces a single instance through a named mutex, and then builds the update pipeline and runs
 * the main form. The mutex lives in a static field and is closed when the form closes, on a fatal
 * initialization error, or from the exception handlers. Controller status changes drive the shared
 * TimerManager, so a ticking state gets timer callbacks only while it is current.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.DownloadServiceFacade;
using Galmeria.Genesis.SoftwareUpdater.InstallationManager;
using Galmeria.Genesis.SoftwareUpdater.UpdateController;
using Galmeria.Genesis.SoftwareUpdater.UpdateController.Persisting;
using Galmeria.Genesis.SoftwareUpdater.VersionManager;

namespace Galmeria.Genesis.SoftwareUpdater.UI
{
    static class Program
    {
        /// <summary>
        /// Appending the company name gives each company's build its own mutex name, so only
        /// updaters that share this name exclude each other.
        /// </summary>
        private static string SingleInstanceMutexGuid = "1EDF7FC6-5953-47F9-9150-F8C38EC37E41-" + Config.CompanyName;
        /// <summary>
        /// Stays null until ApplicationAlreadyRunning runs; in the first instance it holds the open
        /// handle that keeps the name taken until it is closed.
        /// </summary>
        private static Mutex singleInstanceMutex;

        [STAThread]
        static void Main(string[] args)
        {
            // The handlers are attached before anything else, so unhandled failures in the later
            // startup steps are logged and end the application.
            var threadExceptionHandler = new ThreadExceptionHandler(singleInstanceMutex);
            AppDomain.CurrentDomain.UnhandledException += threadExceptionHandler.CurrentDomain_UnhandledException;
            Application.ThreadException += threadExceptionHandler.Application_ThreadException;

            // The uninstall switch is handled before any other check, so it runs even without the
            // manufacturer file and never reaches the single-instance check or the form.
            if (HasArgument(args, "/exit"))
            {
                HandleUninstalling();
                return;
            }

            if (!Config.HasManufacturerPath)
            {
                MessageBox.Show("Required file is missing: " + Config.ManufacturerInfoPath, "Application Error");
                Application.Exit();
                return;
            }

            SetLanguage();

            // With /autostart this can block for up to ten minutes. The application exits if
            // preferences disable startup or the service fails. This happens before the
            // single-instance check, so a second autostarted copy also waits before it finds the
            // first.
            if (HasArgument(args, "/autostart") && !TryStartDownloadService())
            {
                Application.Exit();
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (ApplicationAlreadyRunning())
            {
                LogHandler.Instance.AddInformation("Terminating program - application already running");
                Application.Exit();
                return;
            }

            InitializeAndRunUpdater();
        }

        private static bool HasArgument(string[] args, string expectedArg)
        {
            // Only the first argument is compared, culture-sensitively and case-sensitively:
            // {"/autostart"} matches "/autostart", but {"x", "/exit"} does not match "/exit".
            return args.Length != 0 && String.Compare(args[0], expectedArg, StringComparison.CurrentCulture) == 0;
        }

        /// <summary>
        /// Builds the controller from the download facade, version manager and install manager,
        /// attaches the timer handler and the form, initializes the controller, and then blocks in
        /// the message loop until the form closes.
        /// </summary>
        private static void InitializeAndRunUpdater()
        {
            MainForm updaterForm = null;

            try
            {
                var logger = LogHandler.Instance;

                IDownloadServiceFacade bitsFacade = new BitsDownloadServiceFacade();

                var updateService = new UpdateServiceProxy();

                var versionManager = new VersionManager.VersionManager(updateService, logger);

                IInstallManager installManager = new InstallManager(Config.InstallFilesFolder);

                var updateController = new UpdateController.UpdateController(bitsFacade, versionManager, installManager, logger);

                updateController.UpdateStatusChanged += updateController_UpdateStatusChanged;

                // The form subscribes before the controller reads the preferences, so the notice that
                // they could not be loaded reaches the tray.
                updaterForm = new MainForm(updateController);
                // Closing the handle when the form closes frees the mutex name for the next start.
                updaterForm.FormClosed += (s, e) =>
                {
                    if (singleInstanceMutex != null)
                        singleInstanceMutex.Close();
                };

                // InitializeController runs before InitializeState. A SoftwareUpdaterException
                // from either, or from building the parts above, ends the application without
                // showing the form. Other exception types are not caught here and reach the
                // handlers registered in Main.
                updateController.InitializeController();
                updateController.InitializeState();
            }
            catch (SoftwareUpdaterException ex)
            {
                LogHandler.Instance.AddError(LogLevel.Critical, "Application encountered a fatal error and needs to close.", ex);
                if (singleInstanceMutex != null)
                    singleInstanceMutex.Close();
                Application.Exit();
                return;
            }

            // Reached only when initialization succeeded, because every caught failure returns
            // above, so updaterForm is set here.
            Application.Run(updaterForm);
        }

        private static bool TryStartDownloadService()
        {
            ServiceController serviceController = new ServiceController(Config.UpdaterServiceName);
            // The wait limit in minutes, also used in the timeout log message.
            const int maximumWaitingTime = 10; //min
            try
            {
                // Unreadable preferences are treated as startup enabled: the service is still
                // waited for, under the same handlers.
                Preferences preferences = null;
                try
                {
                    preferences = PreferenceAccess.ReadPreferencesFromFile();
                }
                catch (PreferencesException)
                {
                }

                // Only preferences that were read successfully and have startup disabled return
                // false, which makes Main exit without showing anything.
                if (preferences != null && !preferences.WindowsStartupEnabled)
                    return false;

                // Blocks until the service reports Running. A timeout and an
                // InvalidOperationException are each logged and return false.
                serviceController.WaitForStatus(ServiceControllerStatus.Running,
                    TimeSpan.FromMinutes(maximumWaitingTime));
            }
            catch (System.ServiceProcess.TimeoutException ex)
            {
                LogHandler.Instance.AddError(LogLevel.ApplicationError, string.Format(CultureInfo.InvariantCulture, "Updater Service did not start during the {0} minute wait.", maximumWaitingTime), ex);
                return false;
            }
            catch (InvalidOperationException ex)
            {
                LogHandler.Instance.AddError(LogLevel.ApplicationError, string.Format(CultureInfo.InvariantCulture, "Updater Service could not start."), ex);
                return false;
            }
            catch (NotImplementedException)
            {
                // No service control manager to wait for (Mono): the service is started by hand.
            }
            finally
            {
                // Disposal in finally also covers the early return for disabled startup.
                if (serviceController != null)
                    serviceController.Dispose();
            }
            // Reached after a successful wait or when waiting is not supported.
            return true;
        }

        private static bool ApplicationAlreadyRunning()
        {
            bool createdNew;
            // initiallyOwned is false, so a running instance is detected by whether the name
            // already existed, not by acquiring the mutex. A second copy gets createdNew false,
            // closes its handle at once and returns true; the first copy keeps its handle open.
            singleInstanceMutex = new Mutex(false, SingleInstanceMutexGuid, out createdNew);

            if (!createdNew && singleInstanceMutex != null)
                singleInstanceMutex.Close();

            return !createdNew;
        }

        private static void HandleUninstalling()
        {
            // Kills other running processes with the updater's name and skips the current one by
            // comparing process ids.
            var installedUpdaters = Process.GetProcessesByName(Config.UpdaterApplicationName);
            foreach (var updater in installedUpdaters)
            {
                if (updater.Id != Process.GetCurrentProcess().Id)
                {
                    updater.Kill();
                }
            }

            // Only an interrupted download leaves work behind. Its queued transfers are cancelled,
            // the manifest file is removed, and the persisted state is reset to idle, so later
            // reads see no download in progress.
            if (UpdateController.UpdateController.PersistedState is DownloadingState)
            {
                //Must end downloaded files and delete them
                IDownloadServiceFacade bitsDownloadServiceFacade = new BitsDownloadServiceFacade();
                bitsDownloadServiceFacade.CancelAllJobs();

                // File.Delete does not throw when the file is absent.
                File.Delete(Config.UpdateManifestFileName);

                UpdateController.UpdateController.PersistedState = new IdleState();

                LogHandler.Instance.AddInformation(string.Format(CultureInfo.InvariantCulture, "Updater is being uninstalled. All downloads have been cancelled and downloaded files have been deleted."));
            }
        }

        private static void SetLanguage()
        {
            var language = string.Empty;
            // Any failure while loading or applying the saved language is ignored and leaves the
            // default UI culture. A null or empty value also keeps the default.
            try
            {
                language = Config.LoadSelectedLanguage();
                if (string.IsNullOrEmpty(language))
                    return;
                // Only the current thread's UI culture changes; this is the thread that later runs
                // the message loop.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on each status change. A current state that implements ITimerManagerClient is
        /// handed to TimerManager, any other state tears the timer down, and a sender that is not
        /// an UpdateController is ignored.
        /// </summary>
        private static void updateController_UpdateStatusChanged(object sender, EventArgs e)
        {
            var updateController = sender as UpdateController.UpdateController;

            if (updateController != null)
            {
                var tickingState = updateController.CurrentState as ITimerManagerClient;

                if (tickingState != null)
                {
                    TimerManager.Instance.Setup(tickingState);
                }
                else
                {
                    TimerManager.Instance.Teardown();
                }
            }
        }
    }

    /// <summary>
    /// Logs exceptions that reach the UI thread or the app domain unhandled, closes the mutex it
    /// was given, and exits the application.
    /// </summary>
    internal class ThreadExceptionHandler
    {
        private Mutex singleInstanceMutex;

        public ThreadExceptionHandler(Mutex singleInstanceMutex)
        {
            this.singleInstanceMutex = singleInstanceMutex;
        }

        /// <summary>
        /// Exceptions thrown on the UI thread while the message loop runs arrive here and are
        /// logged with their message as the text.
        /// </summary>
        public void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            LogHandler.Instance.AddError(LogLevel.Critical, e.Exception.Message, e.Exception);
            if (this.singleInstanceMutex != null)
                this.singleInstanceMutex.Close();
            Application.Exit();
        }

        public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The thrown object need not derive from Exception. In that case exception is null and
            // the log carries only the object's type and ToString text.
            var exception = e.ExceptionObject as Exception;

            if (exception != null)
            {
                LogHandler.Instance.AddError(LogLevel.Critical,
                    string.Format(CultureInfo.InvariantCulture,
                        "Non-CLS-compliant exception: Type={0}, String={1}",
                        e.ExceptionObject.GetType(), e.ExceptionObject.ToString()), exception);
            }
            else
            {
                LogHandler.Instance.AddError(LogLevel.Critical, string.Format(CultureInfo.InvariantCulture,
                    "Non-CLS-compliant exception: Type={0}, String={1}",
                    e.ExceptionObject.GetType(), e.ExceptionObject.ToString()),
                    exception);
            }

            if (e.IsTerminating)
            {
                LogHandler.Instance.AddError(LogLevel.Critical, "Application encountered an unrecoverable error and needs to close.", exception);
            }
            else
            {
                LogHandler.Instance.AddError(LogLevel.Critical, "Application encountered an unrecoverable error and needs to close.", exception);
            }
            // Closing and exiting run whether or not the runtime is already terminating the
            // process.
            if (this.singleInstanceMutex != null)
                this.singleInstanceMutex.Close();
            Application.Exit();
        }
    }
}
