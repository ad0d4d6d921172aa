/*
 * Exposes the Win32 window, message-loop, class-registration and device-notification calls through
 * the IWin32Native interface, so callers can depend on that interface. Each method passes its
 * arguments unchanged to the same-named static member of Win32Native and returns that member's
 * result as is.
 */
#nullable enable annotations

using System;
using System.Runtime.InteropServices;

namespace Syrora.MpHal.MediumService.Windows;

/// <summary>
/// This class implements IWin32Native and wraps calls to Win32Native class
/// </summary>
internal class Win32NativeWrapper : IWin32Native
{
    /// <summary>
    /// The filter struct is passed by ref, so any fields the native call writes back reach the
    /// caller.
    /// </summary>
    public void ChangeWindowMessageFilterEx(IntPtr windowHandle,
        uint wmCopydata, Win32Native.ChangeWindowMessageFilterExAction allow,
        ref Win32Native.Changefilterstruct filter) =>
        Win32Native.ChangeWindowMessageFilterEx(windowHandle, wmCopydata, allow, ref filter);
    /// <summary>
    /// The handle comes back unchecked; a zero handle on failure must be handled by the caller.
    /// </summary>
    public IntPtr CreateWindowEx(Win32Native.WindowStylesEx dwExStyle, string lpClassName, string lpWindowName,
        Win32Native.WindowStyles dwStyle, int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu,
        IntPtr hInstance, IntPtr lpParam) =>
        Win32Native.CreateWindowEx(dwExStyle, lpClassName, lpWindowName, dwStyle, x, y, nWidth, nHeight, hWndParent,
            hMenu, hInstance, lpParam);
    public IntPtr DefWindowProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam) =>
        Win32Native.DefWindowProc(hWnd, uMsg, wParam, lParam);
    public bool DestroyWindow(IntPtr hwnd) => Win32Native.DestroyWindow(hwnd);
    public IntPtr DispatchMessage([In] ref Win32Native.Win32Message lpmsg) =>
        Win32Native.DispatchMessage(ref lpmsg);
    /// <summary>
    /// The message struct is filled in by the callee through the out parameter.
    /// </summary>
    public bool PeekMessage(out Win32Native.Win32Message lpMsg, IntPtr hWnd, uint wMsgFilterMin,
        uint wMsgFilterMax, uint wRemoveMsg) =>
        Win32Native.PeekMessage(out lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax, wRemoveMsg);
    /// <summary>
    /// The class atom is returned as a short, while UnregisterClass takes the atom as an IntPtr.
    /// </summary>
    public short RegisterClassEx([In] ref Win32Native.Wndclassex lpwcx) => Win32Native.RegisterClassEx(ref lpwcx);
    /// <summary>
    /// The returned handle is the value UnregisterDeviceNotification expects later.
    /// </summary>
    public IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, uint flags) =>
        Win32Native.RegisterDeviceNotification(hRecipient, notificationFilter, flags);
    public bool TranslateMessage([In] ref Win32Native.Win32Message lpMsg) => Win32Native.TranslateMessage(ref lpMsg);
    public bool UnregisterClass(IntPtr atom, IntPtr hInstance) => Win32Native.UnregisterClass(atom, hInstance);
    public bool UnregisterDeviceNotification(IntPtr handle) => Win32Native.UnregisterDeviceNotification(handle);
}
