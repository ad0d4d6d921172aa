namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Undefined is set to -1, so Predicted starts at 0.
/// </summary>
public enum RealEarDataOrigin
{
    Undefined = -1, // Used for REM Data when there is not selected Real Ear Data, but fitting type is REM Fitting
    Predicted, // Used for REM Data when REM Measurement Data is predicted
    Rem, // Used for indicator measurement to determine measurement type
    RemInSitu,

    // The RECD/REUG screens' names: synthetic and combined data are kept beside the others; their measured data is
    // the REM measurement, their predicted data the NAL-NL2 prediction.
    Synthetic,
    Combined,
    Measured = Rem,
    PredictedFromNalNl2 = Predicted,
}
