/*
 * Console entry point that starts a NoahProxyClient over a ModuleApiWrapper and blocks until the
 * client stops running. Arguments are positional: pipe name suffix, log4net configuration path,
 * timeout seconds, heartbeat seconds. The logger is created before anything else because every
 * later step logs through noahLog.
 */
using System;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.ModuleApi.NetFramework;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;
using Galmeria.Phoenix.Office.NoahProxy.Console;

namespace Galmeria.Phoenix.HardwareAbstarction.NoahProxy.Console
{
    internal class Program
    {
        private Microsoft.Extensions.Logging.ILogger noahLog;

        static void Main(string[] args)
        {
            var program = new Program();
            program.Start(args);
        }

        private void Start(string[] args)
        {
            // Missing arguments throw IndexOutOfRangeException; with fewer than two arguments this
            // happens before any logger exists.
            var suffix = args[0];
            var log4NetConfigurationPath = InitializeLogger(args[1]);
            LogCommandLineArguments(args, suffix, log4NetConfigurationPath);

            // int.Parse throws on non-numeric text; for example "30" gives a 30 second timeout.
            var timeout = TimeSpan.FromSeconds(int.Parse(args[2]));
            var heartbeatInterval = TimeSpan.FromSeconds(int.Parse(args[3]));

            var client = new NoahProxyClient(new ModuleApiWrapper(), noahLog, timeout, heartbeatInterval);

            client.Start(suffix);
            DisposeWhenClientDisconnected(client);
        }

        private void LogCommandLineArguments(string[] args, string pipeNameSuffix, string pathToLog4NetConfiguration)
        {
            noahLog.LogInformation($"Args count: {args.Length}");
            noahLog.LogInformation(
                $"Starting process with pipe suffix {pipeNameSuffix} and path to log4NetConfiguration {pathToLog4NetConfiguration}. Timeout: {args[2]} Heartbeat: {args[3]}");
        }

        private string InitializeLogger(string pathToLog4NetConfiguration)
        {
            noahLog = new Log4NetWrapper(pathToLog4NetConfiguration);
            return pathToLog4NetConfiguration;
        }

        private void DisposeWhenClientDisconnected(NoahProxyClient client)
        {
            try
            {
                // Blocks until the Running task ends; a fault is logged and disposal still
                // follows.
                client.Running.Wait();
            }
            catch (Exception exception)
            {
                noahLog.LogError($"Run finished with exception {exception.Message}\n. {exception.StackTrace}");
            }

            // Guarded separately so that a dispose failure is logged and the closing message is
            // still written.
            try
            {
                client.Dispose();
            }
            catch (Exception disposeException)
            {
                noahLog.LogError($"Dispose finished with error: {disposeException.Message}\n. {disposeException.StackTrace}");
            }

            noahLog.LogInformation("Closing connection!");
        }

    }
}
