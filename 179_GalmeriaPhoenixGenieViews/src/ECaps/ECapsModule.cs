/*
 * Exported as a singleton IPhoenixModule, this class offers launching the external eCaps Pro
 * program through the LaunchCounselingTool command, on top of ExternalProgramInteractionModule.
 * The executable path comes from the local machine registry. Launching needs the base checks to
 * pass, remote assistance to be off, and the telririaProgrammer condition captured in Initialize
 * to be false. Initialize must run first, because it reads that condition and subscribes to remote
 * assistance changes, which refresh the command.
 */
using Microsoft.Win32;
using System;
using System.IO;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.ECaps
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ECapsModule : ExternalProgramInteractionModule
    {
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private bool isTelririaProgrammerInRemote;
        private const string ECapsExeName = "eCaps Pro.exe";
        private const string ECapsRegKey = @"SOFTWARE\Belmerex\eCaps Pro";
        private const string ECapsRegFolderValue = "Path";

        [ImportingConstructor]
        public ECapsModule(
            Lazy<IViewController> viewController,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<ECapsModule>> logging = null)
            : base(ApplicationCommandsNames.LaunchCounselingTool,
                   "eCaps Pro",
                   viewController,
                   commandManager,
                   usageLogger,
                   fittingSupport,
                   selectionSupport,
                   moduleSupport,
                   logging?.Value)
        {
            this.remoteAssistanceStatus = remoteAssistanceStatus;
        }

        public override void Initialize()
        {
            base.Initialize();
            // This is evaluated once here and never reassigned, so later changes of that condition
            // do not reach CanLaunchExternalProgram.
            isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");
            SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
        }

        protected override string ResolveExecutableFileName()
        {
            // OpenSubKey opens the key read-only; a missing key yields null, so there is no path.
            var regKey = Registry.LocalMachine.OpenSubKey(ECapsRegKey);
            if (regKey == null)
            {
                return null;
            }

            // GetValue returns null for a missing value, so ecapsDir can be null or empty, and the
            // method then returns null.
            var ecapsDir = (string)regKey.GetValue(ECapsRegFolderValue);

            string executablePath = null;
            if (!string.IsNullOrEmpty(ecapsDir))
            {
                executablePath = Path.Combine(ecapsDir, ECapsExeName);
            }

            return executablePath;
        }

        protected override bool CanLaunchExternalProgram()
        {
            // Evaluation short-circuits, so the lazy remote assistance status is resolved only
            // after the base checks pass.
            return base.CanLaunchExternalProgram()
                && remoteAssistanceStatus.Value.IsOff
                && !isTelririaProgrammerInRemote;
        }

        private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
        {
            Command.Refresh();
        }
    }
}
