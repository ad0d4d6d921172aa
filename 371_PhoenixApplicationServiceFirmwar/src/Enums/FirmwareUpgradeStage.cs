namespace Galmeria.Phoenix.ApplicationService.Firmware.Upgrade.Enums;

/// <summary>
/// The stage a firmware upgrade has reached; at ConfirmActivation the wizard's finish step shows its save and cancel
/// buttons.
/// </summary>
public enum FirmwareUpgradeStage
{
    ConfirmActivation,
}
