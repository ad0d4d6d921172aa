/*
 * Outcomes of a probe tube placement check, including error and unknown position.
 */
namespace Galmeria.Phoenix.UsageLogging;

public enum ProbeTubePlacementResult
{
    Error,
    CorrectPlacement,
    IncorrectPlacement,
    ProbePositionUnknown
}
