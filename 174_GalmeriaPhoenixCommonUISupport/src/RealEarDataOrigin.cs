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
}
