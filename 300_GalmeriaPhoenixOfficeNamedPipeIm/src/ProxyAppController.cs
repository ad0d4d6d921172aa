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

        /// <summary>
        /// Kills earlier instances of the same executable before starting, so only one helper
        /// serves the pipe.
        /// </summary>
        public static void Start(string pipeName, string pathToLog4NetConfiguration, int timeout, int heartbeat, string proxyApplicationPath)
        {
            ProxyAppController.proxyApplicationPath = proxyApplicationPath;
            KillNamedPipeProxyProcesses();
            ourProcess =  Process.Start(new ProcessStartInfo
            {
                CreateNoWindow = true,
                FileName = proxyApplicationPath,
                Arguments = $"{pipeName} \"{pathToLog4NetConfiguration}\" {timeout} {heartbeat}",
                WindowStyle = ProcessWindowStyle.Hidden
            });
        }

        private static void KillNamedPipeProxyProcesses()
        {
            foreach (Process p in Process.GetProcessesByName(ProxyApplicationName)
                .Where(p => Equals(p.MainModule.FileName, proxyApplicationPath)))
            {
                p.Kill();
            }
        }

        public static void Kill()
        {
            if (ourProcess != null)
            {
                ourProcess.Kill();
            }
        }
    }
}
