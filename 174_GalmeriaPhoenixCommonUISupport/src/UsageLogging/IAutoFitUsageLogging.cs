/*
 * Usage-logging calls for AutoFit: launch (simulated or not), step changes, settings changes, tool
 * redirects and per-side probe tube placement results.
 */
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
  public interface IAutoFitUsageLogging
  {
    void LogAutoFitLaunch(bool isSimulated);
    void LogAutoFitStepChanged(string stepViewName);
    void LogAutoFitSettingsChanged(AutoFitSetting setting, string value);
    void LogAutoFitToolRedirect(string toolName);
    void LogAutoFitProbeTubePlacement(ProbeTubePlacementResult placementResult, StrictSide side);
  }
}
