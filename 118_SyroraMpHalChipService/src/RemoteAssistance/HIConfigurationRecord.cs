/*
 * Holds a configuration payload together with its runtime memory map version string.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance;

public class HIConfigurationRecord
{
    public string? RuntimeMemoryMapVersion { get; set; }

    public string? ConfigurationPayload { get; set; }
}
