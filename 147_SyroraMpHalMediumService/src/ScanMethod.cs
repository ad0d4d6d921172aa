namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     BLE device scan methods
    /// </summary>
    public enum ScanMethod
    {
        /// <summary>
        ///     Performs a full scan
        /// </summary>
        FullScan = 0,

        /// <summary>
        ///     Performs a scan where a device is only reported once
        /// </summary>
        OnlyOneOfEachDevice = 1,

        /// <summary>
        ///     Performs a short scan without reading gatt services
        /// </summary>
        QuickScan = 2,
        /// <summary>
        ///     The Windows medium detection's names: a full scan, a scan reporting each device once, a short scan
        /// </summary>
        Thorough = 200,
        RemoveDuplicates = OnlyOneOfEachDevice,
        Quick = QuickScan

    }
}
