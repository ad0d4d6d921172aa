/*
 * Tries to give focus to another running process that has the same process name as this one. It
 * returns false when this is the only such process. Otherwise it visits each other process,
 * restores its main window if it is minimized, and returns true at the first window
 * SetForegroundWindow accepts, or false if none is accepted.
 */
using System.Diagnostics;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    public static class SingleInstanceFocusHandler
    {
        public static bool TryBringRunningInstanceToFront()
        {
            Process currentProcess = Process.GetCurrentProcess();
            Process[] namedProcess = Process.GetProcessesByName(currentProcess.ProcessName);

            if (namedProcess.Length <= 1)
            {
                return false;
            }

            foreach (Process process in namedProcess)
            {
                if (process.Id != currentProcess.Id)
                {
                    nint windowHandle = process.MainWindowHandle;

                    if (NativeMethods.IsIconic(windowHandle))
                    {
                        NativeMethods.ShowWindowAsync(windowHandle, (int)NativeMethods.NCmdShow.SwRestore);
                    }

                    if (NativeMethods.SetForegroundWindow(windowHandle))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
