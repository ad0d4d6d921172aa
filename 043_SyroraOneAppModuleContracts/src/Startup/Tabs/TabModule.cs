/*
 * Enum of three tab identifiers, valued 0 through 2 in declaration order.
 */
namespace Syrora.OneApp.Module.Contracts.Startup.Tabs;

public enum TabModule
{
  SoundControl,
  HearingAids,
  MenuMore
}
