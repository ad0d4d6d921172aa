/*
 * Acts as the WiX bootstrapper application hosting the WPF installer UI. OnCreate keeps the engine
 * command and bundle manifest. Run builds the Application and MainModel, records the dispatcher,
 * logs the command and parses the command line. Only if configuration and resources load does it
 * initialize the model, create the view and enter the message loop. Engine.Quit receives
 * FinalResult in every case.
 */
namespace Phoenix.Bootstrapper
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Threading;
    using WixToolset.BootstrapperApplicationApi;

    public class FittingBA : BootstrapperApplication
    {
        internal IBootstrapperApplicationData BAManifest
        {
            get;
            private set;
        }

        internal IBootstrapperCommand Command
        {
            get;
            private set;
        }

        internal IEngine Engine
        {
            get
            {
                return this.engine;
            }
        }

        public static Dispatcher BootstrapperDispatcher { get; private set; }

        [Conditional("DEBUG")]
        private static void AttachDebugger()
        {
            // The Conditional attribute keeps calls only in DEBUG builds; NODEBUG set to exactly
            // "1" skips the debugger prompt.
            string noDebugEnvVarValue = Environment.GetEnvironmentVariable("NODEBUG");

            if (String.IsNullOrEmpty(noDebugEnvVarValue) || (!noDebugEnvVarValue.Equals("1")))
            {
                System.Diagnostics.Debugger.Launch();
            }
        }

        protected override void OnCreate(CreateEventArgs args)
        {
            base.OnCreate(args);

            this.Command = args.Command;
            this.BAManifest = new BootstrapperApplicationData();
        }

        protected override void Run()
        {
            Application application = new Application();
            var model = new MainModel(this);

            BootstrapperDispatcher = Dispatcher.CurrentDispatcher;
            FittingBA.BootstrapperDispatcher.UnhandledException += this.BootstrapperDispatcher_UnhandledException;

            this.Engine.Log(LogLevel.Standard, "Command Action: " + this.Command.Action.ToString());
            this.Engine.Log(LogLevel.Standard, "Command Resume: " + this.Command.Resume.ToString());
            this.Engine.Log(LogLevel.Standard, "Command Display: " + this.Command.Display.ToString());

            model.CreateCommandLineHandler();

            if (model.CreateConfigurationAndLoadResources(model.commandLineHandler.Language))
            {
                model.Initialize();

                Window window = new BrandBootstrapper.BrandMainView(model);
                // EnsureHandle creates the native handle without showing the window, so the model
                // gets one even in silent runs.
                model.ViewWindowHandle = new System.Windows.Interop.WindowInteropHelper(window).EnsureHandle();
                window.Closed += (sender, e) => FittingBA.BootstrapperDispatcher.InvokeShutdown();

                // A negative FinalResult skips detection, but the message loop still runs.
                if (model.FinalResult >= 0)
                {
                    this.Engine.Detect();
                }

                // A null main window shows nothing but still pumps the dispatcher; closing the
                // view shuts the dispatcher down, ending this call.
                application.Run(model.RunningSilent ? null : window);
            }

            this.Engine.Quit((int)model.FinalResult);
        }

        private void BootstrapperDispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            this.Engine.Log(LogLevel.Error, e.Exception.Message + " " + e.Exception.StackTrace);
        }
    }
}
