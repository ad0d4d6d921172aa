/*
 * Ends the WinINet browser session for the process on Windows, clearing session state such as
 * cookies that the embedded browser keeps after logout.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.RemoteAssistance.IdentityClient.Platforms.Windows;

public class WindowsLogoutHelper : ILogoutHelper
{
    private const int INTERNET_OPTION_END_BROWSER_SESSION = 42;

    public WindowsLogoutHelper()
    {
        // Fails at construction on any OS other than Windows.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            throw new PlatformNotSupportedException("This class is intended to work only on Windows");
    }

    public void ClearBrowserCache()
    {
        // Null handle and buffer apply the option to the whole process.
        InternetSetOption(nint.Zero, INTERNET_OPTION_END_BROWSER_SESSION, nint.Zero, 0);
    }

    [DllImport("wininet.dll", SetLastError = true)]
    private static extern bool InternetSetOption(nint hInternet, int dwOption, nint lpBuffer,
        int lpdwBufferLength);
}
