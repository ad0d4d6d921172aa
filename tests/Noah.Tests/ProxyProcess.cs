using System.Diagnostics;

namespace Noah.Tests;

/// <summary>Starts a proxy console the way the README says: mono Program.exe suffix log4net.config timeout heartbeat.</summary>
internal static class ProxyProcess
{
    public static Process Start(string folder, string exe, string pipeName)
    {
        var dir = Path.Combine(AppContext.BaseDirectory, folder);
        var process = Process.Start(new ProcessStartInfo
        {
            FileName = "mono",
            Arguments = $"\"{Path.Combine(dir, exe)}\" {pipeName} \"{Path.Combine(dir, "log4net.config")}\" 20 2",
            WorkingDirectory = dir,
            UseShellExecute = false,
            // The consoles log to files; their own output is not tied to the test host's console.
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }
}
