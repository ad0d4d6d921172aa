/*
 * Launches a proxy program as a hidden child process after killing any running copy whose main
 * module path matches the same executable. Start must store the path first, because both the
 * process-name lookup and the path match in KillNamedPipeProxyProcesses read it. Kill stops only
 * the process from the latest Start.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy
{
    public static class ProxyAppController
    {
        private static string ProxyApplicationName => Path.GetFileNameWithoutExtension(proxyApplicationPath);
        private static string proxyApplicationPath;
        private static Process ourProcess;
        private static bool RunsOnWindows => System.Environment.OSVersion.Platform == System.PlatformID.Win32NT;

        public static void Start(string pipeName, string pathToLog4NetConfiguration, int timeout, int heartbeat, string proxyApplicationPath)
        {
            ProxyAppController.proxyApplicationPath = proxyApplicationPath;
            KillNamedPipeProxyProcesses();
            ourProcess =  Process.Start(new ProcessStartInfo
            {
                CreateNoWindow = true,
                // The proxies are .NET Framework programs: off Windows they run under Mono.
                FileName = RunsOnWindows ? proxyApplicationPath : "mono",
                Arguments = (RunsOnWindows ? "" : $"\"{proxyApplicationPath}\" ") + $"{pipeName} \"{pathToLog4NetConfiguration}\" {timeout} {heartbeat}",
                WindowStyle = ProcessWindowStyle.Hidden
            });
        }

        private static void KillNamedPipeProxyProcesses()
        {
            // Processes are filtered by name first and then by full main-module path, so a program
            // with the same name at another location keeps running.
            foreach (Process p in Process.GetProcessesByName(ProxyApplicationName)
                .Where(p => Equals(GetMainModuleFileName(p), proxyApplicationPath)))
            {
                p.Kill();
            }
        }

        private static string GetMainModuleFileName(Process p)
        {
            try
            {
                return p.MainModule.FileName;
            }
            catch (Win32Exception)
            {
                return null;
            }
        }

        public static void Kill()
        {
            // Kill does nothing if Start was never called.
            if (ourProcess != null)
            {
                ourProcess.Kill();
            }
        }
    }
}
