/*
 * Turns raw USB presence events into availability updates for known programming mediums.
 * HookUsbEvents subscribes DecodeUsbEvent to an IUsbEventHandle and starts its listener. Each
 * device path is matched against the vendor and product ID patterns of UsbMediumInfo, and the
 * first KnownProgrammingMediums entry with equal IDs gets IsAvailable set and is passed to
 * eventCallback. Dispose unhooks, detaches the handler, and disposes and drops the handle.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Windows;

public class UsbEventHandling : IDisposable
{
    private readonly ILogger logger;
    private int usbEventHandleHooked;
    private readonly Func<ProgrammingMediumInfo, Task> eventCallback;
    private IUsbEventHandle usbEventHandle;

    public UsbEventHandling(Func<ProgrammingMediumInfo, Task> eventCallback, IUsbEventHandle usbEventHandle, ILoggerProvider loggerProvider)
    {
        this.eventCallback = eventCallback;
        this.usbEventHandle = usbEventHandle;
        // The logger stays null when no provider is given, and every use of it goes through ?.
        logger = loggerProvider?.GetLogger(GetType().ToString());
    }

    public void HookUsbEvents()
    {
        usbEventHandle.UsbPresenceChangedEvent += DecodeUsbEvent;
        usbEventHandle.StartUsbListening();
        // The flag is set after listening starts and lets UnhookUsbEvents act at most once per
        // hook.
        _ = Interlocked.CompareExchange(ref usbEventHandleHooked, 1, 0);
    }

    public void UnhookUsbEvents()
    {
        // Only a 1-to-0 transition stops listening, so unhooking without a hook, or unhooking
        // twice, does nothing.
        int result = Interlocked.CompareExchange(ref usbEventHandleHooked, 0, 1);
        if (result == 1)
        {
            usbEventHandle.StopUsbListening();
            usbEventHandle.UsbPresenceChangedEvent -= DecodeUsbEvent;
        }
    }

    internal void DecodeUsbEvent(object? sender, UsbPresenceChangedEventArgs args)
    {
        var matchVid = UsbMediumInfo.UsbVendorIdRegularExpression.Match(args.DevicePath);
        if (!matchVid.Success)
        {
            return;
        }

        var matchPid = UsbMediumInfo.UsbProductIdRegularExpression.Match(args.DevicePath);
        if (!matchPid.Success)
        {
            return;
        }

        // VID and PID are lowercased for an exact comparison with the matched text; paths from
        // UsbEventHandle are already lowercased.
        var matchedDevice = UsbMediumInfo.KnownProgrammingMediums.Where(device =>
            device.VID.ToLowerInvariant() == matchVid.Value &&
            device.PID.ToLowerInvariant() == matchPid.Value);
        var devices = matchedDevice as ProgrammingMediumInfo[] ?? matchedDevice.ToArray();
        if (devices.Length != 0)
        {
            var detectedDevice = devices.First();
            detectedDevice.IsAvailable = args.Inserted;

            string state = args.Inserted ? "available" : "unavailable";

            logger?.Debug(() => FormattableString.Invariant($"Medium: {detectedDevice.Name} {state}"),
                nameof(DecodeUsbEvent));

            try
            {
                // Blocks the thread that raised the event until the callback's task completes; a
                // fault is rethrown to that thread as a flattened AggregateException.
                eventCallback(detectedDevice).Wait();
            }
            catch (AggregateException e)
            {
                throw e.Flatten();
            }
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnhookUsbEvents();
            if (usbEventHandle != null)
            {
                // Also detached here without the flag check, because UnhookUsbEvents does so only
                // when the flag was 1.
                usbEventHandle.UsbPresenceChangedEvent -= DecodeUsbEvent;
            }
            usbEventHandle?.Dispose();
            usbEventHandle = null!;
        }
    }
}
