namespace Galmeria.Cosmos.UsbHid
{
    /// <summary>
    /// Handles a sent or received HID report.
    /// </summary>
    /// <param name="report">The report, or null when reading failed.</param>
    public delegate void HidReportDelegate(HidReport report);
}
