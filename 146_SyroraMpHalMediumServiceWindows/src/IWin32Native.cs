/*
 * Win32 calls needed to receive device notifications through a window and pump its messages. Under
 * the Win32 API, a class is registered before CreateWindowEx, RegisterDeviceNotification needs the
 * window handle, and PeekMessage, TranslateMessage and DispatchMessage drain the queue, with
 * DefWindowProc handling unprocessed messages. Teardown reverses this: unregister the
 * notification, destroy the window, then unregister the class. RegisterClassEx returns the 16-bit
 * atom as a short, which UnregisterClass receives as an IntPtr.
 */
using System;
using System.Runtime.InteropServices;


namespace Syrora.MpHal.MediumService.Windows
{
    public interface IWin32Native
    {
        bool PeekMessage(out Win32Native.Win32Message lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);
        bool TranslateMessage([In] ref Win32Native.Win32Message lpMsg);

        IntPtr DispatchMessage([In] ref Win32Native.Win32Message lpmsg);

        bool UnregisterClass(IntPtr atom, IntPtr hInstance);

        bool DestroyWindow(IntPtr hwnd);

        bool UnregisterDeviceNotification(IntPtr handle);

        short RegisterClassEx([In] ref Win32Native.Wndclassex lpwcx);

        IntPtr CreateWindowEx(Win32Native.WindowStylesEx dwExStyle,
            string lpClassName,
            string lpWindowName,
            Win32Native.WindowStyles dwStyle,
            int x,
            int y,
            int nWidth,
            int nHeight,
            IntPtr hWndParent,
IntPtr hMenu,
            IntPtr hInstance,
            IntPtr lpParam);

        void ChangeWindowMessageFilterEx(IntPtr windowHandle, uint wmCopydata, Win32Native.ChangeWindowMessageFilterExAction allow, ref Win32Native.Changefilterstruct filter);

        IntPtr DefWindowProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);

        IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, uint flags);
    }
}
