/*
 * Turns a subgroup metadata string into a subgroup, or null when none results.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

public interface IAuracastSourceParser
{
    AuracastSubgroup? ParseSubgroupMetadata(string metadata);
}
