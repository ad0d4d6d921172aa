/*
 * Carries three low-battery flags, for rechargeable, disposable and device batteries, into the
 * low-battery screen as its navigation parameter.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding.LowBattery;

public class LowBatteryState
{
    public LowBatteryState(bool lowRechargeable, bool lowDisposable, bool lowDevice)
    {
        LowRechargeable = lowRechargeable;
        LowDisposable = lowDisposable;
        LowDevice = lowDevice;
    }

    public bool LowRechargeable { get; }
    public bool LowDisposable { get; }
    public bool LowDevice { get; }
}
