using System.Runtime.InteropServices;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    /// <summary>
    /// The user32 window functions the single-instance focus handler calls.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The ShowWindow commands used here.
        /// </summary>
        internal enum NCmdShow
        {
            SwRestore = 9,
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsIconic(nint hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ShowWindowAsync(nint hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(nint hWnd);
    }
}
