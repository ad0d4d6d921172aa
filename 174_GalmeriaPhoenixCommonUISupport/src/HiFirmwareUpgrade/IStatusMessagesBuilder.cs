/*
 * Builds the UI status item shown during a hearing-instrument firmware upgrade. The overloads take
 * a general status type, that type tied to an ear side, or a side-specific upgrade error or
 * detection result code.
 */
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade
{
  public interface IStatusMessagesBuilder
  {
    IUIDataItem CreateStatusMessage(StatusType statusType);
    IUIDataItem CreateStatusMessage(StatusType statusType, StrictSide side);
    IUIDataItem CreateStatusMessage(UpgradeError upgradeError, StrictSide side);
    IUIDataItem CreateStatusMessage(DetectionResultCode detectionCode, StrictSide side);
  }
}
