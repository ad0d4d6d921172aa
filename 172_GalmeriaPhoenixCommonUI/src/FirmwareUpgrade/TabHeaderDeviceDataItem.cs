using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.FirmwareUpgrade;

/// <summary>
/// The tab header of a device's firmware upgrade: its label and graphic, and whether a device of its kind is attached.
/// </summary>
public class TabHeaderDeviceDataItem : UIDataItem
{
    public TabHeaderDeviceDataItem(Lazy<IEventAggregator> eventAggregator) : base(eventAggregator)
    {
    }

    public bool DeviceAttached
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }
}
