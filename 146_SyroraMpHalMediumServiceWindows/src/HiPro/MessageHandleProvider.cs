/*
 * Builds a hidden form on the first read of MessageHandle, hands out that form's window handle and
 * reuses it on later reads; disposing releases the form.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Syrora.MpHal.MediumService.Common.HiPro;

namespace Syrora.MpHal.MediumService.Windows.HiPro;

/// <summary>
/// HiPro requires a valid window message handle.
/// It is provided by a hidden dummy form.
/// </summary>
[ExcludeFromCodeCoverage]
internal class MessageHandleProvider : IMessageHandleProvider, IDisposable
{
    public nint MessageHandle 
    { 
        get
        {
            // A zero handle means no form exists yet, so the form is built once and its handle is
            // cached.
            if (messageHandle == IntPtr.Zero) 
            {
                dummyForm = new Form();
                dummyForm.CreateControl();
                messageHandle = dummyForm.Handle;
            }
            return messageHandle;
        }
    }

    nint messageHandle = IntPtr.Zero;
    private Form dummyForm;

    public MessageHandleProvider()
    { }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Only the form is released here; a call with disposing false does nothing.
            dummyForm?.Dispose();
        }
    }
}
