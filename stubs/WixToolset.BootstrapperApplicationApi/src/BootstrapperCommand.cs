// Stand-in for WixToolset.BootstrapperApplicationApi: the command the engine was started with.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WixToolset.BootstrapperApplicationApi
{
    public interface IBootstrapperCommand
    {
        LaunchAction Action { get; }
        Display Display { get; }
        ResumeType Resume { get; }
        string LayoutDirectory { get; }
        string LogFile { get; }
        IMbaCommand ParseCommandLine();
    }

    public interface IMbaCommand
    {
        string[] UnknownCommandLineArgs { get; }
        KeyValuePair<string, string>[] Variables { get; }
    }

    public sealed class BootstrapperCommand : IBootstrapperCommand
    {
        private readonly string[] applicationArgs;

        public BootstrapperCommand(LaunchAction action, Display display, ResumeType resume, string[] applicationArgs, string layoutDirectory = null, string logFile = null)
        {
            Action = action;
            Display = display;
            Resume = resume;
            LayoutDirectory = layoutDirectory;
            LogFile = logFile;
            this.applicationArgs = applicationArgs ?? new string[0];
        }

        public LaunchAction Action { get; }
        public Display Display { get; }
        public ResumeType Resume { get; }
        public string LayoutDirectory { get; }
        public string LogFile { get; }

        /// <summary>
        /// Splits the engine's command line as the engine does: its own switches (-quiet/-q/-silent/-s,
        /// -passive, -uninstall, -repair, -modify, -layout [dir], -help/-?, -log/-l file) are taken, the
        /// rest is left to the application.
        /// </summary>
        public static BootstrapperCommand Parse(string[] args)
        {
            var action = LaunchAction.Install;
            var display = Display.Full;
            string layoutDirectory = null;
            string logFile = null;
            var rest = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                var arg = args[i];
                var name = arg.Length > 1 && (arg[0] == '-' || arg[0] == '/') ? arg.Substring(1).ToLowerInvariant() : null;
                switch (name)
                {
                    case "quiet": case "q": case "silent": case "s": display = Display.None; break;
                    case "passive": display = Display.Passive; break;
                    case "uninstall": action = LaunchAction.Uninstall; break;
                    case "repair": action = LaunchAction.Repair; break;
                    case "modify": action = LaunchAction.Modify; break;
                    case "help": case "?": action = LaunchAction.Help; break;
                    case "layout":
                        action = LaunchAction.Layout;
                        if (i + 1 < args.Length && args[i + 1].Length > 0 && args[i + 1][0] != '-' && args[i + 1][0] != '/') layoutDirectory = args[++i];
                        break;
                    case "log": case "l":
                        if (i + 1 < args.Length) logFile = args[++i];
                        break;
                    // Burn switches not listed above, such as -norestart, are not taken here and
                    // reach the application as unknown arguments.
                    default: rest.Add(arg); break;
                }
            }

            // Resume is always None here, whereas Burn reports how the bundle was resumed.
            return new BootstrapperCommand(action, display, ResumeType.None, rest.ToArray(), layoutDirectory, logFile);
        }

        /// <summary>
        /// Arguments of the form Name=Value (no switch character) are variables; all others are unknown
        /// to the engine and left to the application.
        /// </summary>
        public IMbaCommand ParseCommandLine()
        {
            var variables = new List<KeyValuePair<string, string>>();
            var unknown = new List<string>();
            foreach (var arg in applicationArgs)
            {
                int equals = arg.IndexOf('=');
                if (equals > 0 && arg[0] != '-' && arg[0] != '/')
                    variables.Add(new KeyValuePair<string, string>(arg.Substring(0, equals), arg.Substring(equals + 1)));
                else
                    unknown.Add(arg);
            }

            return new MbaCommand(unknown.ToArray(), variables.ToArray());
        }

        private sealed class MbaCommand : IMbaCommand
        {
            public MbaCommand(string[] unknown, KeyValuePair<string, string>[] variables) { UnknownCommandLineArgs = unknown; Variables = variables; }
            public string[] UnknownCommandLineArgs { get; }
            public KeyValuePair<string, string>[] Variables { get; }
        }
    }
}
