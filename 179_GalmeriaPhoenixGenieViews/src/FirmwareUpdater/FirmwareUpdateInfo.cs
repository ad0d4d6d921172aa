using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpdater;

/// <summary>
/// Display state for one instrument (ear) in the firmware update overview; each setter raises
/// change notification for bindings.
/// </summary>
public class FirmwareUpdateInfo : NotifyPropertyChanged
{
    public FirmwareUpdateInfo(StrictSide side, Lazy<IEventAggregator> eventAggregator)
    {
        // Side is set first; the three state labels below are keyed from the constructor argument
        // and are not rebuilt if Side changes later.
        Side = side;
        // Starts with the no-instrument header text until a caller replaces the item.
        InstrumentHeader = new UIDataItem(eventAggregator) { LabelKey = "String.FirmwareUpdater.FirmwareUpdateInfo.Header.NoInstrument" };
        // Label keys end with the side name, so every side value needs its own localized string,
        // e.g. a key ending in ".Left".
        ShouldBeUpdatedLabel = new UIDataItem(eventAggregator) { LabelKey = "String.FirmwareUpdater.ShouldBeUpdatedLabel." + side.ToString() };
        UpToDateLabel = new UIDataItem(eventAggregator) { LabelKey = "String.FirmwareUpdater.UpToDateLabel." + side.ToString() };
        NotConnectedLabel = new UIDataItem(eventAggregator) { LabelKey = "String.FirmwareUpdater.NotConnectedLabel." + side.ToString() };
    }

    /// <summary>
    /// Text to be visible in the firmware update overview list
    /// </summary>
    public UIDataItem InstrumentHeader
    {
        get => GetBackingValue<UIDataItem>(nameof(InstrumentHeader));
        set => SetBackingValue(value, nameof(InstrumentHeader));
    }

    /// <summary>
    /// Key of the graphic shown for the instrument
    /// </summary>
    public string GraphicKey
    {
        get => GetBackingValue<string>(nameof(GraphicKey));
        set => SetBackingValue(value, nameof(GraphicKey));
    }

    /// <summary>
    /// Release notes text for this instrument's available firmware, as supplied by the caller.
    /// </summary>
    public string ReleaseNotes
    {
        get => GetBackingValue<string>(nameof(ReleaseNotes));
        set => SetBackingValue(value, nameof(ReleaseNotes));
    }
    
    /// <summary>
    /// "Boolean" value to indicate that the instrument currently is connected to the station
    /// </summary>
    public bool IsConnected
    {
        get => GetBackingValue<bool>(nameof(IsConnected));
        set => SetBackingValue(value, nameof(IsConnected));
    }

    /// <summary>
    /// "Boolean" value to indicate that the instrument currently is selected
    /// </summary>
    public bool IsSelected
    {
        get => GetBackingValue<bool>(nameof(IsSelected));
        set => SetBackingValue(value, nameof(IsSelected));
    }

    /// <summary>
    /// Return indication to show that the device is up to date.
    /// </summary>
    public bool? IsUpToDate
    {
        // Nullable, so null means the up-to-date state is still unknown, as distinct from true or
        // false.
        get => GetBackingValue<bool?>(nameof(IsUpToDate));
        set => SetBackingValue(value, nameof(IsUpToDate));
    }

    /// <summary>
    /// Value indicates if instrument is simulated or real.
    /// </summary>
    public bool IsSimulated
    {
        get => GetBackingValue<bool>(nameof(IsSimulated));
        set => SetBackingValue(value, nameof(IsSimulated));
    }

    /// <summary>
    /// Returns the strict side of the instrument
    /// </summary>
    public StrictSide Side
    {
        get => GetBackingValue<StrictSide>(nameof(Side));
        set => SetBackingValue(value, nameof(Side));
    }

    /// <summary>
    /// The text for "UpToDate" state
    /// </summary>
    public UIDataItem UpToDateLabel
    {
        get => GetBackingValue<UIDataItem>(nameof(UpToDateLabel));
        set => SetBackingValue(value, nameof(UpToDateLabel));
    }

    /// <summary>
    /// The text for "ShouldBeUpdated" state
    /// </summary>
    public UIDataItem ShouldBeUpdatedLabel
    {
        get => GetBackingValue<UIDataItem>(nameof(ShouldBeUpdatedLabel));
        set => SetBackingValue(value, nameof(ShouldBeUpdatedLabel));
    }

    /// <summary>
    /// The text for "NotConnected" state
    /// </summary>
    public UIDataItem NotConnectedLabel
    {
        get => GetBackingValue<UIDataItem>(nameof(NotConnectedLabel));
        set => SetBackingValue(value, nameof(NotConnectedLabel));
    }

    /// <summary>
    /// Serial number of the instrument
    /// </summary>
    public UIDataItem SerialNumber
    {
        // SerialNumber, CurrentVersion and AvailableVersion are not set in the constructor;
        // bindings see null until a caller assigns them.
        get => GetBackingValue<UIDataItem>(nameof(SerialNumber));
        set => SetBackingValue(value, nameof(SerialNumber));
    }

    /// <summary>
    /// Version number of the firmware currently used in the instrument
    /// </summary>
    public UIDataItem CurrentVersion
    {
        get => GetBackingValue<UIDataItem>(nameof(CurrentVersion));
        set => SetBackingValue(value, nameof(CurrentVersion));
    }

    /// <summary>
    /// Version number of the available firmware
    /// </summary>
    public UIDataItem AvailableVersion
    {
        get => GetBackingValue<UIDataItem>(nameof(AvailableVersion));
        set => SetBackingValue(value, nameof(AvailableVersion));
    }
}
