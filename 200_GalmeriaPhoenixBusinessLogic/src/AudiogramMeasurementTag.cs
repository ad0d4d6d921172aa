namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// What an audiogram measurement point stands for.
/// </summary>
public enum AudiogramMeasurementTag
{
    Discomfort,
    HADL,
    HAHL,
    HATL,
    HTL,
    HathResult,
    HathThreshold,
    HattingAir,
    HattingBone,
    MCL,
    NoResponse,
}
