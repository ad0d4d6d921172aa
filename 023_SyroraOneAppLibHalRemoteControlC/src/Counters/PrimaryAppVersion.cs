/*
 * Three-part version in which any part may be null, unlike System.Version.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed class PrimaryAppVersion
{
    public uint? Major { get; }
    public uint? Minor { get; }
    public uint? Revision { get; }

    public PrimaryAppVersion(uint? major, uint? minor, uint? revision)
    {
        Major = major;
        Minor = minor;
        Revision = revision;
    }
}
