/*
 * Wraps a downloaded package's bytes; the array is kept by reference, not copied.
 */
namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

public sealed class DownloadedPackage(byte[] content)
{
    public byte[] Content { get; } = content;
}
