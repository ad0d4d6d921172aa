/*
 * Four-member enum valued 0 to 3, so default(WfuState) is UpToDate.
 */
namespace Syrora.OneApp.Module.Contracts.Wfu;

public enum WfuState
{
  UpToDate,
  Available,
  AvailableReady,
  Unfinished
}
