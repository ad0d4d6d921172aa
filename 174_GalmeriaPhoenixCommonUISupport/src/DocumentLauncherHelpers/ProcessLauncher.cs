using System;
using System.Diagnostics;
using System.IO;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.DocumentLauncherHelpers
{
    /// <summary>
    /// Starts the processes that open documents: a document can be launched when its file is there.
    /// </summary>
    [Export(typeof(IProcessLauncher), IsSingleton = true)]
    public class ProcessLauncher : IProcessLauncher
    {
        public bool CanLaunch(string filePath)
        {
            return !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public void Start(string filePath, string arguments)
        {
            Process.Start(filePath, arguments)?.Dispose();
        }

        public void Start(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true })?.Dispose();
        }

        public void Start(ProcessStartInfo informationToStartProcess)
        {
            Process.Start(informationToStartProcess)?.Dispose();
        }

        /// <summary>
        /// The command interpreter the system names (ComSpec), else the system folder's cmd.exe; null when neither is there.
        /// </summary>
        public string GetCmdProcessPath()
        {
            var path = Environment.GetEnvironmentVariable("ComSpec");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                path = Path.Combine(Environment.SystemDirectory, "cmd.exe");
            }

            return File.Exists(path) ? path : null;
        }
    }
}
