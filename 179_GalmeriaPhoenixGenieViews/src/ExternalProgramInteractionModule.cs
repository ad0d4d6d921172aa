/*
 * An abstract module that registers one UI command for launching an external executable, with
 * subclasses supplying the executable path. Initialize builds the command from three delegates:
 * launch, can-launch and is-available. It then registers the command. The path is resolved once
 * through ResolveExecutableFileName and cached, and the file-existence check is also run once and
 * cached in Available. A launch starts the process, logs usage and records LaunchResult; a
 * Win32Exception is logged and recorded as Failed. Initialize must run before either availability
 * check can return true, because both return false while Command is null.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

using ILogger = Galmeria.Phoenix.ApplicationService.LoggingService.ILogging;
using LoggingExtension = Galmeria.Phoenix.ApplicationService.LoggingService.LoggingExtension;
using ILoggable = Galmeria.Phoenix.ApplicationService.LoggingService.ILoggable;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// The purpose of this module is to support external program interaction.
    /// </summary>
    /// <remarks>
    /// Concerns:
    ///  * The constructor depends on:
    ///     * command string
    ///     * program string
    ///     * executable file name
    /// 
    /// </remarks>
    public abstract class ExternalProgramInteractionModule : MenuAndToolBarCommandModule, ILoggable
    {
        private readonly string commandId;
        private readonly string programId;
        /// <summary>
        /// Value is only read after Process.Start returns without throwing, so a failed launch
        /// never creates or calls the usage logger.
        /// </summary>
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly ILogger logging;

        public IUICommand Command { get; private set; }

        /// <summary>
        /// Separates "resolved to null" from "not resolved yet", so a subclass whose resolver
        /// returns null is not asked again on every read.
        /// </summary>
        private bool hasResolvedFileName;
        private string executableFileName;

        protected ExternalProgramInteractionModule(string commandId, string programId, Lazy<IViewController> viewController, Lazy<IMenuAndToolBarCommandManager> commandManager, Lazy<IUsageLogger> usageLogger, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, IModuleSupport moduleSupport, ILogger logging = null) : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging)
        {
            this.usageLogger = usageLogger;
            this.logging = logging;
            this.commandId = commandId;
            this.programId = programId;
        }

        public override void Initialize()
        {
            // CanLaunchExternalProgram and ExternalProgramIsAvailable return false until this
            // assignment is made, because both test Command for null.
            Command = CreateCommand(commandId, LaunchExternalProgram, CanLaunchExternalProgram, ExternalProgramIsAvailable);
            RegisterCommand(Command);
        }

        /// <summary>
        /// Keeps its default value until a launch reaches Process.Start; a null or empty
        /// ExecutableFileName leaves it unchanged.
        /// </summary>
        public LaunchResult LaunchResult { get; private set; }

        protected abstract string ResolveExecutableFileName();

        protected virtual void LaunchExternalProgram()
        {
            // A null or empty path makes the launch a silent no-op.
            if (!string.IsNullOrEmpty(ExecutableFileName))
            {
                try
                {
                    Process.Start(new ProcessStartInfo { FileName = ExecutableFileName });
                    // Only a Win32Exception is caught; other exception types from Process.Start
                    // propagate and leave LaunchResult untouched.
                    usageLogger.Value.LogExternalTool(programId);
                }
                catch (Win32Exception exception)
                {
                    var message = string.Format(CultureInfo.InvariantCulture, "Unable to launch the application '{0}' associated with the command '{1}' (Id='{2}')", ExecutableFileName, Command?.Label, Command?.Id);
                    LoggingExtension.Log(this).Error(message, exception);
                    LaunchResult = LaunchResult.Failed;
                    // Returning here skips the LaunchSucceeded assignment below.
                    return;
                }

                LaunchResult = LaunchResult.LaunchSucceeded;
            }
        }

        protected virtual bool CanLaunchExternalProgram()
        {
            if (Command == null)
            {
                return false;
            }

            // Both the cached file check and the base CanExecute for this command id must pass.
            return ExternalProgramIsAvailable() && CanExecute(Command.Id);
        }

        protected virtual bool ExternalProgramIsAvailable()
        {
            if (Command == null)
            {
                return false;
            }

            // File.Exists runs only on the first call, so the file being created or removed later
            // is not noticed until Available is set back to null.
            if (!Available.HasValue)
            {
                // File.Exists returns false for a null or empty path, so an unresolved name counts
                // as unavailable.
                Available = File.Exists(ExecutableFileName);
            }

            return Available.Value && IsAvailable(Command.Id);
        }

        /// <summary>
        /// Null means existence has not been checked yet; the protected setter lets subclasses
        /// force or reset the result.
        /// </summary>
        protected bool? Available { get; set; }

        protected string ExecutableFileName
        {
            get
            {
                if (executableFileName != null || hasResolvedFileName)
                {
                    return executableFileName;
                }
                executableFileName = ResolveExecutableFileName();
                hasResolvedFileName = true;
                return executableFileName;
            }
            set
            {
                // Marks the name as resolved even when the value is null, so the abstract resolver
                // is never called afterwards. It does not clear Available, so a cached existence
                // result from an earlier path still applies.
                executableFileName = value;
                hasResolvedFileName = true;
            }
        }

    }
}
