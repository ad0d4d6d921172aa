namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

/// <summary>
/// Step of the prescription process.
/// </summary>
public enum AdaptationStep
{
    /// <summary>
    /// Apply the prescribed amount.
    /// </summary>
    Prescribed = 0,

    /// <summary>
    /// End step in prescribed adaptation, mostly only used for tests.
    /// </summary>
    EndStep = 1,

    RestoreToFactory = 2,
    GeneralSettings = 3,
    Prescribe = Prescribed,
    FirstFit = Prescribed,
    // Names other callers use
    FirstStep = Prescribed,
    Initial = Prescribed,
    // Names other callers use
    Fitting = Prescribed,
    // Names the prescription engine uses
    Standard = Prescribed,
    NotSet = -1,
    Fine = 4,
    OrientationRegulationInSituGain = 5,
    // Names callers use
    TrimmerDisablingForChange = 6,
    // Names callers use
    Default = Prescribed,
    InitialFit = Prescribed,
    Fit = 7,
    Step1 = 8
}
