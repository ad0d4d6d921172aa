/*
 * Extends IModuleFacade with one Task-returning method that takes a single boolean argument.
 */
namespace Syrora.OneApp.Module.Contracts.HearingAids;

public interface IHearingAidsFacade : IModuleFacade
{
  Task GoToBatteryNotificationSettings(bool anyHiPaired);
}
