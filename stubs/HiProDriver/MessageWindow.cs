// Stand-in for the message-only window the HI-PRO driver posts to (a WinForms window on Windows).
using System;
using System.Threading;
using Syrora.MpHal.MediumService.Common.HiPro;

namespace HiProDriver.StandIn
{
    /// <summary>
    /// Hands out one window handle per instance; the stand-in driver posts no messages to it.
    /// </summary>
    public sealed class MessageWindow : IMessageHandleProvider
    {
        private static long lastHandle = 0x10000;
        private nint handle;

        public nint MessageHandle
        {
            get
            {
                if (handle == IntPtr.Zero)
                {
                    handle = (nint)Interlocked.Add(ref lastHandle, 4);
                }

                return handle;
            }
        }

        public void Dispose()
        {
            handle = IntPtr.Zero;
        }
    }
}
