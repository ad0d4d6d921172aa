/*
 * Starts processes by path, by path with arguments or by ProcessStartInfo, checks whether a file
 * can be launched, and returns a cmd process path.
 */
using System.Diagnostics;

namespace Galmeria.Phoenix.CommonUI.Support.DocumentLauncherHelpers
{
    public interface IProcessLauncher
    {
        bool CanLaunch(string filePath);
        void Start(string filePath, string arguments);
        void Start(string path);
        void Start(ProcessStartInfo informationToStartProcess);
        string GetCmdProcessPath();
    }
}
