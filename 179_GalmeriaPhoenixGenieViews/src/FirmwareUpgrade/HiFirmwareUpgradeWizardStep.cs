namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade;

/// <summary>
/// The steps of the HearingInstrument firmware upgrade wizard.
/// </summary>
public enum HiFirmwareUpgradeWizardStep
{
    /// <summary>
    /// Step 1 - Get ready.
    /// </summary>
    GetReady = 1,

    /// <summary>
    /// Step 2 - Update.
    /// </summary>
    Update = 2,

    /// <summary>
    /// Step 3 - Finish.
    /// </summary>
    Finish = 3,
}
