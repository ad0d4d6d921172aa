namespace Syrora.OneApp.Module.Startup.Core.AppRating.MobileDevice;

/// <summary>
/// Turns a configured gigabyte threshold into bytes, lowered by a safety margin.
/// </summary>
public static class MemorySizeAdjuster
{
    private const long GigabytesToBytesMultiplier = 1_000_000_000;

    public static long Adjust(double memorySizeGigabytes, long memoryConversionSizeSafetyMargin)
    {
        // bytes -> gigabytes conversion is performed using just 1000 multiplier for simplicity on manufacturers side
        // Because of that real memory size is lower - e.g. 1.95 GB instead of 2 GB - so we need to adjust it a little
        var memoryInBytesWithoutConversionErrors = (long)(memorySizeGigabytes * GigabytesToBytesMultiplier);
        // Example: 2 GB with a 550,000,000 margin gives 2,000,000,000 - 550,000,000 =
        // 1,450,000,000 bytes.
        return memoryInBytesWithoutConversionErrors - memoryConversionSizeSafetyMargin;
    }
}
