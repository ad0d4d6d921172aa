/*
 * Immutable three-part version number with nullable parts. The constructor assigns the major,
 * minor and revision parts once.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;


public class PrimaryAppVersion
{
    public long? Major { get; }

    public long? Minor { get; }

    public long? Revision { get; }

    public PrimaryAppVersion(long? major, long? minor, long? revision)
    {
        Major = major;
        Minor = minor;
        Revision = revision;
    }
}
