// Stand-in for WixToolset.BootstrapperApplicationApi: the Burn engine. It keeps the variables, writes the log, and runs
// detect, plan and apply against the PackageRegistry, raising the application's events as the engine does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace WixToolset.BootstrapperApplicationApi
{
    public interface IEngine
    {
        void Log(LogLevel level, string message);
        bool ContainsVariable(string name);
        string GetVariableString(string name);
        string GetVariableVersion(string name);
        void SetVariableString(string name, string value, bool formatted);
        string FormatString(string format);
        bool EvaluateCondition(string condition);
        void Detect();
        void Plan(LaunchAction action);
        void Apply(IntPtr hwndParent);
        int SendEmbeddedProgress(int progressPercentage, int overallPercentage);
        void Quit(int exitCode);
    }

    /// <summary>
    /// Detect, Plan and Apply run synchronously here: each raises all of its events on the caller's
    /// thread before it returns. The engine instead queues each request and raises the events later
    /// on its own thread.
    /// </summary>
    public sealed class Engine : IEngine
    {
        /// <summary>HRESULT_FROM_WIN32(ERROR_INSTALL_USEREXIT), the status of a cancelled phase.</summary>
        public const int UserExit = unchecked((int)0x80070642);

        private readonly Dictionary<string, KeyValuePair<string, bool>> variables = new Dictionary<string, KeyValuePair<string, bool>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, PackageState> packageStates = new Dictionary<string, PackageState>();
        private readonly Dictionary<string, ActionState> plannedActions = new Dictionary<string, ActionState>();
        private readonly Dictionary<string, RequestState> plannedBundles = new Dictionary<string, RequestState>();
        private readonly List<PackageRegistry.Entry> relatedBundles = new List<PackageRegistry.Entry>();
        private readonly object logLock = new object();
        private readonly IBootstrapperApplicationData data;
        private readonly IBootstrapperCommand command;
        private readonly PackageRegistry registry;
        private BootstrapperApplication application;
        private LaunchAction? plannedAction;

        public Engine(IBootstrapperApplicationData data, IBootstrapperCommand command, PackageRegistry registry)
        {
            this.data = data;
            this.command = command;
            this.registry = registry;
            var bundle = data.Bundle;
            var logFile = command.LogFile ?? Path.Combine(Path.GetTempPath(), $"{bundle.Name}_{DateTime.Now:yyyyMMddHHmmss}.log");
            SetVariableString("WixBundleName", bundle.Name, false);
            SetVariableString("WixBundleVersion", bundle.Version, false);
            SetVariableString("WixBundleProviderKey", bundle.Id, false);
            // Here this is set to the path of the BA data file. The engine sets
            // WixBundleOriginalSource to the path the bundle executable was first started from.
            SetVariableString("WixBundleOriginalSource", data.BADataFile.FullName, false);
            SetVariableString("WixBundleLog", Path.GetFullPath(logFile), false);
            SetVariableString("WixBundleInstalled", registry.IsRegistered(bundle) ? "1" : "0", false);
            // The bundle's own variables; in a real bundle they come from the engine's manifest.
            foreach (var variable in System.Xml.Linq.XDocument.Load(data.BADataFile.FullName).Root.Elements(BootstrapperApplicationData.Namespace + "Variable"))
            {
                SetVariableString((string)variable.Attribute("Id"), (string)variable.Attribute("Value"), BootstrapperApplicationData.YesNo(variable.Attribute("Formatted")));
            }

            if (command.LayoutDirectory != null)
            {
                SetVariableString("WixBundleLayoutDirectory", command.LayoutDirectory, false);
            }

            foreach (var variable in command.ParseCommandLine().Variables)
            {
                SetVariableString(variable.Key, variable.Value, false);
            }
        }

        internal IBootstrapperApplicationData Data => data;

        public int ExitCode { get; private set; }

        public bool RestartRequested { get; private set; }

        public int LastEmbeddedProgress { get; private set; }

        internal void Attach(BootstrapperApplication application)
        {
            this.application = application;
            Log(LogLevel.Standard, $"Burn stand-in engine: bundle {data.Bundle.Name} {data.Bundle.Version}, action {command.Action}, display {command.Display}");
        }

        #region Variables and log

        public void Log(LogLevel level, string message)
        {
            var file = GetVariableOrNull("WixBundleLog");
            if (string.IsNullOrEmpty(file) || level == LogLevel.None)
            {
                return;
            }

            lock (logLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, $"[{DateTime.Now:yyyy-MM-ddTHH:mm:ss}] {level}: {message}{Environment.NewLine}");
            }
        }

        public bool ContainsVariable(string name)
        {
            lock (variables) { return variables.ContainsKey(name); }
        }

        public string GetVariableString(string name) => GetVariableOrNull(name) ?? throw new KeyNotFoundException($"Variable {name} is not set.");

        public string GetVariableVersion(string name) => GetVariableString(name);

        public void SetVariableString(string name, string value, bool formatted)
        {
            lock (variables) { variables[name] = new KeyValuePair<string, bool>(value, formatted); }
        }

        /// <summary>
        /// Replaces each [Name] by the variable's value (formatted variables are expanded in turn); an unset
        /// variable gives an empty string.
        /// </summary>
        public string FormatString(string format)
        {
            // Only [Name] references match the pattern. Escapes such as [\[], which the engine's
            // format strings understand, stay as literal text here.
            return format == null ? null : Regex.Replace(format, @"\[([A-Za-z_][A-Za-z0-9_.]*)\]", m =>
            {
                KeyValuePair<string, bool> entry;
                lock (variables)
                {
                    if (!variables.TryGetValue(m.Groups[1].Value, out entry)) return string.Empty;
                }

                return entry.Value && entry.Key != format ? FormatString(entry.Key) : entry.Key ?? string.Empty;
            });
        }

        public bool EvaluateCondition(string condition) => new ConditionParser(condition, GetVariableOrNull).Evaluate();

        private string GetVariableOrNull(string name)
        {
            lock (variables) { return variables.TryGetValue(name, out var entry) ? entry.Key : null; }
        }

        #endregion

        #region Detect, plan, apply

        public void Detect()
        {
            Log(LogLevel.Standard, "Detect begin");
            relatedBundles.Clear();
            packageStates.Clear();
            var bundle = data.Bundle;
            if (application.Raise(new DetectBeginEventArgs(registry.IsRegistered(bundle))).Cancel)
            {
                DetectComplete(UserExit);
                return;
            }

            foreach (var related in registry.RelatedBundles(bundle))
            {
                relatedBundles.Add(related);
                // Every related bundle is reported as an upgrade with an empty tag, and a Cancel
                // set on this event is not checked. The engine reports the actual relation type,
                // such as addon or patch, and ends detect when the handler cancels.
                application.Raise(new DetectRelatedBundleEventArgs(related.Code, string.Empty, related.Version, RelationType.Upgrade));
            }

            foreach (var package in data.Bundle.Packages.Values)
            {
                if (application.Raise(new DetectPackageBeginEventArgs(package.Id)).Cancel)
                {
                    DetectComplete(UserExit);
                    return;
                }

                var relatedProduct = registry.RelatedProduct(package);
                if (relatedProduct != null)
                {
                    application.Raise(new DetectRelatedMsiPackageEventArgs(package.Id, relatedProduct.Code, relatedProduct.Version));
                }

                var state = registry.IsPresent(package) ? PackageState.Present : PackageState.Absent;
                packageStates[package.Id] = state;
                Log(LogLevel.Standard, $"Detected package: {package.Id}, state: {state}");
                application.Raise(new DetectPackageCompleteEventArgs(package.Id, 0, state));
            }

            DetectComplete(0);
        }

        private void DetectComplete(int status)
        {
            Log(LogLevel.Standard, $"Detect complete, result: 0x{status:x}");
            application.Raise(new DetectCompleteEventArgs(status));
        }

        public void Plan(LaunchAction action)
        {
            Log(LogLevel.Standard, $"Plan begin, action: {action}");
            plannedAction = null;
            plannedActions.Clear();
            plannedBundles.Clear();
            var packages = data.Bundle.Packages.Values.ToList();
            if (application.Raise(new PlanBeginEventArgs(packages.Count)).Cancel)
            {
                PlanComplete(UserExit);
                return;
            }

            foreach (var related in relatedBundles)
            {
                var state = action == LaunchAction.Install || action == LaunchAction.Modify || action == LaunchAction.Repair ? RequestState.Absent : RequestState.None;
                var args = application.Raise(new PlanRelatedBundleEventArgs(related.Code, state));
                if (args.Cancel)
                {
                    PlanComplete(UserExit);
                    return;
                }

                plannedBundles[related.Code] = args.State;
            }

            foreach (var package in packages)
            {
                packageStates.TryGetValue(package.Id, out var current);
                var requested = DefaultRequest(action, package, current);
                var begin = application.Raise(new PlanPackageBeginEventArgs(package.Id, current, requested));
                if (begin.Cancel)
                {
                    PlanComplete(UserExit);
                    return;
                }

                requested = begin.State;
                var execute = action == LaunchAction.Layout ? ActionState.None : ExecuteAction(current, requested, package.Permanent);
                plannedActions[package.Id] = execute;
                if (execute != ActionState.None)
                {
                    var log = GetVariableString("WixBundleLog");
                    var stem = Path.Combine(Path.GetDirectoryName(log), Path.GetFileNameWithoutExtension(log));
                    SetVariableString("WixBundleLog_" + package.Id, $"{stem}_{package.Id}.log", false);
                    SetVariableString("WixBundleRollbackLog_" + package.Id, $"{stem}_{package.Id}_rollback.log", false);
                }

                Log(LogLevel.Standard, $"Planned package: {package.Id}, state: {current}, requested: {requested}, execute: {execute}");
                application.Raise(new PlannedPackageEventArgs(package.Id, execute));
                application.Raise(new PlanPackageCompleteEventArgs(package.Id, 0, requested));
            }

            plannedAction = action;
            PlanComplete(0);
        }

        private void PlanComplete(int status)
        {
            Log(LogLevel.Standard, $"Plan complete, result: 0x{status:x}");
            application.Raise(new PlanCompleteEventArgs(status));
        }

        private static RequestState DefaultRequest(LaunchAction action, IPackageInfo package, PackageState current)
        {
            switch (action)
            {
                case LaunchAction.Install:
                    return RequestState.Present;
                case LaunchAction.Modify:
                    return current == PackageState.Present ? RequestState.Present : RequestState.None;
                case LaunchAction.Repair:
                    return current == PackageState.Present ? RequestState.Repair : RequestState.None;
                case LaunchAction.Uninstall:
                    return package.Permanent ? RequestState.None : RequestState.Absent;
                default:
                    return RequestState.None;
            }
        }

        private static ActionState ExecuteAction(PackageState current, RequestState requested, bool permanent)
        {
            switch (requested)
            {
                case RequestState.Present:
                case RequestState.ForcePresent:
                    return current == PackageState.Present ? ActionState.None : ActionState.Install;
                case RequestState.Repair:
                    return current == PackageState.Present ? ActionState.Repair : ActionState.Install;
                case RequestState.Absent:
                case RequestState.ForceAbsent:
                    return current == PackageState.Present && !permanent ? ActionState.Uninstall : ActionState.None;
                default:
                    return ActionState.None;
            }
        }

        public void Apply(IntPtr hwndParent)
        {
            if (plannedAction == null)
            {
                throw new InvalidOperationException("Apply needs a successful plan.");
            }

            var action = plannedAction.Value;
            Log(LogLevel.Standard, $"Apply begin, action: {action}");
            // The phase count is fixed at 2, and ApplyComplete always reports ApplyRestart.None.
            // The engine counts the phases it planned and reports a restart when a package needs
            // one.
            if (application.Raise(new ApplyBeginEventArgs(2)).Cancel)
            {
                ApplyComplete(UserExit);
                return;
            }

            var packages = data.Bundle.Packages.Values.ToList();
            int status = Cache(action, packages);
            if (status == 0 && action != LaunchAction.Layout)
            {
                status = Execute(action == LaunchAction.Uninstall ? Enumerable.Reverse(packages).ToList() : packages);
            }

            if (status == 0)
            {
                if (action == LaunchAction.Uninstall)
                {
                    registry.UnregisterBundle(data.Bundle.Id);
                }
                else if (action != LaunchAction.Layout)
                {
                    registry.RegisterBundle(data.Bundle);
                    foreach (var removed in plannedBundles.Where(b => b.Value == RequestState.Absent))
                    {
                        registry.UnregisterBundle(removed.Key);
                    }
                }
            }

            plannedAction = null;
            ApplyComplete(status);
        }

        private void ApplyComplete(int status)
        {
            Log(LogLevel.Standard, $"Apply complete, result: 0x{status:x}");
            application.Raise(new ApplyCompleteEventArgs(status, ApplyRestart.None));
        }

        /// <summary>
        /// Acquires and verifies the payloads of the packages to install or repair (all of them for a
        /// layout); a layout copies the bundle data into the layout folder.
        /// </summary>
        private int Cache(LaunchAction action, IList<IPackageInfo> packages)
        {
            var toCache = packages.Where(p => action == LaunchAction.Layout || plannedActions[p.Id] == ActionState.Install || plannedActions[p.Id] == ActionState.Repair).ToList();
            int status = 0;
            for (int i = 0; i < toCache.Count && status == 0; i++)
            {
                var id = toCache[i].Id;
                int percentage = (i + 1) * 100 / toCache.Count;
                if (application.Raise(new CacheAcquireResolvingEventArgs(id, id, CacheResolveOperation.Local)).Cancel
                    || application.Raise(new CacheAcquireProgressEventArgs(id, id, percentage)).Cancel
                    || application.Raise(new CacheContainerOrPayloadVerifyProgressEventArgs(id, id, percentage)).Cancel
                    || application.Raise(new CacheVerifyProgressEventArgs(id, id, percentage)).Cancel)
                {
                    status = UserExit;
                }

                // The Action a handler sets on this event is ignored, so RetryVerification and
                // RetryAcquisition have no effect here. The engine retries the verification or the
                // acquisition.
                application.Raise(new CacheVerifyCompleteEventArgs(id, id, status));
                application.Raise(new CachePackageCompleteEventArgs(id, status));
            }

            if (status == 0 && action == LaunchAction.Layout)
            {
                var folder = GetVariableString("WixBundleLayoutDirectory");
                Directory.CreateDirectory(folder);
                data.BADataFile.CopyTo(Path.Combine(folder, data.BADataFile.Name), true);
                Log(LogLevel.Standard, "Layout written to " + folder);
            }

            application.Raise(new CacheCompleteEventArgs(status));
            return status;
        }

        private int Execute(IList<IPackageInfo> packages)
        {
            var toExecute = packages.Where(p => plannedActions[p.Id] != ActionState.None).ToList();
            var executed = new List<IPackageInfo>();
            for (int i = 0; i < toExecute.Count; i++)
            {
                var package = toExecute[i];
                var action = plannedActions[package.Id];
                if (application.Raise(new ExecutePackageBeginEventArgs(package.Id, true, action)).Cancel)
                {
                    Rollback(executed);
                    return UserExit;
                }

                // Of the actions a handler can set on ExecutePackageComplete, only Retry is acted
                // on; Restart and Suspend are ignored here. The engine handles all of them.
                int packageStatus;
                do
                {
                    packageStatus = 0;
                    // This message is raised for every package, whatever its type. The engine
                    // raises ExecuteMsiMessage only for Windows Installer packages.
                    var message = application.Raise(new ExecuteMsiMessageEventArgs(package.Id, InstallMessage.ActionStart, $"Action {action}: {package.Id}", new[] { action.ToString(), package.DisplayName ?? package.Id }));
                    var progress = application.Raise(new ExecuteProgressEventArgs(package.Id, 100, (i + 1) * 100 / toExecute.Count));
                    var overall = application.Raise(new ProgressEventArgs(100, (i + 1) * 100 / toExecute.Count));
                    if (message.Result == Result.Cancel || progress.Cancel || overall.Cancel)
                    {
                        packageStatus = UserExit;
                    }
                    else
                    {
                        Change(package, action, "WixBundleLog_");
                    }
                }
                while (application.Raise(new ExecutePackageCompleteEventArgs(package.Id, packageStatus, ApplyRestart.None)).Action == BOOTSTRAPPER_EXECUTEPACKAGECOMPLETE_ACTION.Retry);

                if (packageStatus != 0)
                {
                    Rollback(executed);
                    return packageStatus;
                }

                executed.Add(package);
            }

            return 0;
        }

        private void Rollback(List<IPackageInfo> executed)
        {
            foreach (var package in Enumerable.Reverse(executed))
            {
                var undo = plannedActions[package.Id] == ActionState.Uninstall ? ActionState.Install : ActionState.Uninstall;
                application.Raise(new ExecutePackageBeginEventArgs(package.Id, false, undo));
                if (plannedActions[package.Id] != ActionState.Repair)
                {
                    Change(package, undo, "WixBundleRollbackLog_");
                }

                application.Raise(new ExecutePackageCompleteEventArgs(package.Id, 0, ApplyRestart.None));
            }
        }

        /// <summary>
        /// Executing a package only adds or removes it in the PackageRegistry and appends a line to
        /// its log. The engine runs the package's installer.
        /// </summary>
        private void Change(IPackageInfo package, ActionState action, string logVariable)
        {
            if (action == ActionState.Uninstall)
            {
                registry.RemoveProduct(package);
            }
            else
            {
                registry.AddProduct(package, data.Bundle.Id);
            }

            var packageLog = GetVariableOrNull(logVariable + package.Id);
            if (!string.IsNullOrEmpty(packageLog))
            {
                File.AppendAllText(packageLog, $"[{DateTime.Now:yyyy-MM-ddTHH:mm:ss}] {action} {package.Id} {package.Version}{Environment.NewLine}");
            }

            Log(LogLevel.Standard, $"Applied execute package: {package.Id}, action: {action}");
        }

        #endregion

        public int SendEmbeddedProgress(int progressPercentage, int overallPercentage)
        {
            // This only stores the overall percentage and always returns 0, so an embedding parent
            // can never cancel through it. The engine forwards the progress to the parent bundle
            // and returns the parent's answer.
            LastEmbeddedProgress = overallPercentage;
            return 0;
        }

        public void Quit(int exitCode)
        {
            ExitCode = exitCode;
            Log(LogLevel.Standard, $"Quit, exit code: {exitCode}");
        }

        /// <summary>
        /// Raised by the host after the application's Run has returned.
        /// </summary>
        public void Shutdown()
        {
            var args = application.Raise(new ShutdownEventArgs());
            // Only Restart is read. ReloadBootstrapper has no effect here, while the engine
            // reloads the application when a handler asks for it.
            RestartRequested = args.Action == BOOTSTRAPPER_SHUTDOWN_ACTION.Restart;
            Log(LogLevel.Standard, $"Shutdown, restart: {RestartRequested}");
        }
    }
}
