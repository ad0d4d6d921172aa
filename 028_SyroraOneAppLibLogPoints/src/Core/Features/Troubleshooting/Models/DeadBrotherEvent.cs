/*
 * Declares an anonymous event about an nEARlink connection that stays active after a BLE
 * disconnection. It records the timeout, the RSSI for each side, and the mobile device's battery,
 * energy saving and network state. It derives from AnonymousHiEvent and overrides EventVersion.
 * Every data property is read-only and tagged for the data dictionary as app performance
 * monitoring data.
 */
using Galmeria.DataDriven.Analytics.Base;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using System;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Troubleshooting.Models;

internal sealed class DeadBrotherEvent : AnonymousHiEvent
{
    /// <summary>
    /// Overrides the base's version for this event. The getter returns a new Version instance on
    /// every read, so compare versions by value, not by reference.
    /// </summary>
    public override Version EventVersion => new Version(1, 1, 0, 0);
    /// <summary>
    /// Per the attribute, this is measured in seconds, e.g. 30 means the connection was still
    /// active 30 seconds after the BLE disconnection.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.GodzillaLabelCategory.AppPerformanceMonitoring,
        Purpose = "Time after BLE disconnection that we have still active nEARlink connection in seconds",
        ValidFrom = "23H1+"
    )]
    public int Timeout { get; }

    /// <summary>
    /// Nullable, so a side with no RSSI reading can be left empty instead of being reported as 0.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.GodzillaLabelCategory.AppPerformanceMonitoring,
        Purpose = "RSSI level for left hearing instrument (read from the mobile device)",
        ValidFrom = "23H2"
    )]
    public int? LeftRSSI { get; }

    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.GodzillaLabelCategory.AppPerformanceMonitoring,
        Purpose = "RSSI level for right hearing instrument (read from the mobile device)",
        ValidFrom = "23H2"
    )]
    public int? RightRSSI { get; }

    /// <summary>
    /// Stored as a fraction in the 0.0-1.0 range, e.g. 0.45 for 45 percent. Unlike the RSSI values,
    /// it is not nullable.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.GodzillaLabelCategory.AppPerformanceMonitoring,
        Comment = "0.0-1.0",
        Purpose = "Mobile device battery level",
        ValidFrom = "23H2"
    )]
    public double MobileDeviceBattery { get; }

    /// <summary>
    /// Nullable, unlike IsWifiActive and IsCellularActive, so an unknown energy saving state stays
    /// distinct from off.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.GodzillaLabelCategory.AppPerformanceMonitoring,
        Purpose = " Mobile device energy saving mode is on/off",
        ValidFrom = "23H2"
    )]
    public bool? MobileDeviceEnergySavingMode { get; }

    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.GodzillaLabelCategory.AppPerformanceMonitoring,
        Purpose = "Mobile device is actively using WiFi connection",
        ValidFrom = "23H2"
    )]
    public bool IsWifiActive { get; }

    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.GodzillaLabelCategory.AppPerformanceMonitoring,
        Purpose = "Mobile device is actively using cellular connection",
        ValidFrom = "23H2"
    )]
    public bool IsCellularActive { get; }
}
